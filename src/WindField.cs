/*
 * While its owning entity is alive and not paused, rolls a chance once per interval and, on
 * success, aims an AirChannel at a random enemy within range. Initialize must supply the owner and
 * attack ids; until then Update returns at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindField : MonoBehaviour {
	private static GameObject prefab;
	public WindField() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindField.prefab"));
		}
	}
	private void Update() {
		if (atkStopwatch.IsRunning || parentEntity == null || parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.fsm.currentStateName.Contains("Paused")) {
			return;
		}
		// The stopwatch restarts before the 10% roll, so a failed roll or an empty target list
		// still waits the full 0.25 interval; with targets present that averages about one channel
		// per 2.5 s.
		atkStopwatch.IsRunning = true;
		if (UnityEngine.Random.value > atkChance) {
			return;
		}
		currentPosition = transform.position;
		targetList = Entity.GetAllTargetsInRange(GameController.enemies, currentPosition, atkRadius, false, null, null, false);
		if (targetList.Count == 0) {
			return;
		}
		atkPosition = targetList[UnityEngine.Random.Range(0, targetList.Count)].transform.position;
		attackVector = (atkPosition - currentPosition).normalized;
		// The channel spawns one unit short of the target, pointing at it: a field at (0,0) and a
		// target at (3,4) give direction (0.6,0.8) and a spawn at (2.4,3.2).
		spawnPosition = atkPosition - attackVector;
		currentAC = Globals.ChaosInst<AirChannel>(AirChannel.Prefab, null, spawnPosition, Globals.GetRotationQuaternion(attackVector));
		currentAC.attack.SetAttackInfo(atkCategory, atkID);
		currentAC.attack.knockbackOverwriteVector = attackVector;
		currentAC.targetVector = attackVector;
		currentAC.useShockwaveEffect = true;
		targetList.Clear();
	}
	public void Initialize(Entity givenEnt, string givenCat, string givenID) {
		parentEntity = givenEnt;
		atkCategory = givenCat;
		atkID = givenID;
	}
	private float atkRadius = 4.5f;
	private float atkChance = 0.1f;
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
	private Entity parentEntity;
	private Vector2 atkPosition;
	private string atkCategory;
	private string atkID;
	private Vector2 currentPosition;
	private Vector2 spawnPosition;
	private Vector2 attackVector;
	private AirChannel currentAC;
	private List<GameObject> targetList = new List<GameObject>();
}
