/*
 * Gives its parent a frost field that, after randomized delays, picks a random enemy within radius
 * and strikes its position with a small circle attack. Awake measures the radius from the sprite.
 * Start creates the attack as a disabled child. Update gates each attempt on the parent being
 * alive, the delay stopwatch and a freeze chance. FreezeLocation moves and enables the attack
 * collider, and FixedUpdate disables it again on the second fixed step.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrostField : MonoBehaviour {
	static GameObject _prefab;
	public int skillLevel = 0;
	float radius;
	public float freezeDelay, freezeChance;
	[HideInInspector]public Entity parentEntity;
	[HideInInspector]public Health parentHealth;
	List<GameObject> validTargets;
	[HideInInspector]public List<GameObject> doNotTargetList;
	public GameObject currentFreeze;
	int targetIndex;
	public string skillCategory = string.Empty, skillID = string.Empty;
	Attack atkBox;
	bool atkBoxDisableQueued;
	[HideInInspector]public int freezeDelayStopwatchID = -1;
	public float pvpFreezeChance = 0.08f;

	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostField.prefab");
			}
			return _prefab;
		}
	}

	void Awake() {
		// Sprite half-width times scale. For example, bounds.max.x 2 with scale -1.5 gives -3,
		// which the check below flips to 3.
		radius = transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite.bounds.max.x;
		radius *= transform.localScale.x;
		if (radius < 0f) {
			radius *= -1f;
		}
	}

	void Start() {
		atkBox = Globals.ChaosInst<Attack>( 
			givenPrefab: Attack.CirclePrefab,
			parentTransform: transform
		);
		atkBox.collider.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
		atkBox.SetAttackInfo(skillCategory, skillID, skillLevel, false);
		atkBox.collider.enabled = false;
	}

	void FixedUpdate() {
		// The first fixed step after FreezeLocation only queues the disable. The next one turns
		// the collider off, so a strike stays active for one physics step.
		if (atkBox.collider.enabled) {
			if(!atkBoxDisableQueued) {
				atkBoxDisableQueued = true;
			}
			else {
				atkBoxDisableQueued = false;
				atkBox.collider.enabled = false;
			}
		}
	}

	void Update() {
		// && binds tighter than ||, so health is read only when parentHealth is set. The parent
		// null check comes first, before fsm is touched.
		if(parentEntity == null || parentHealth != null && parentHealth.healthStat.CurrentValue <= 0f || parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.fsm.currentStateName.Contains("Paused")) {
			return;
		}
		if (!ChaosStopwatch.Check(freezeDelayStopwatchID)) { return; }
		// The next attempt waits 80% to 120% of freezeDelay, so 2 s gives 1.6 to 2.4 s.
		freezeDelayStopwatchID = ChaosStopwatch.Begin(freezeDelay * Random.Range(0.8f, 1.2f));
		validTargets = Entity.GetAllTargetsInRange(GameController.enemies, transform.position, radius, false, doNotTargetList, parentEntity.gameObject);
		if (validTargets.Count == 0) {
			return;
		}		

		// In PvP, pvpFreezeChance (0.08 by default) replaces freezeChance.
		if (GameController.pvpOn) {
			if (Random.value > pvpFreezeChance) { return; }
		}
		else if (Random.value > freezeChance) { return; }
		
		// The integer overload excludes the upper bound, so the index always falls inside the
		// list.
		targetIndex = Random.Range(0, validTargets.Count);
		FreezeLocation(validTargets[targetIndex].transform.position);
		validTargets.Clear();
	}

	public void FreezeLocation( Vector2 targetLoc ) {
		atkBox.transform.position = targetLoc;
		atkBox.collider.enabled = true;
	}
}
