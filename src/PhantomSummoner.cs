/*
 * Drives a summoner that, after a random 0.15–0.3 s delay, spawns three PhantomOrbs around itself
 * based on atkVector. It then orders every surviving orb to Attack, pausing 0.5–0.625 s between
 * rounds, for 3 or 4 rounds chosen in Start. The final round passes true, so each orb destroys
 * itself after its last dash, and the summoner drops its references. If no orbs remain when the
 * first round is due, or once all rounds have been issued, it queues its own removal. Removal
 * waits 0.25 s before the departure effects.
 */
using System.Collections.Generic;
using Chaos.ListExtensions;
using UnityEngine;
using Rewired;

public class PhantomSummoner : Entity {
	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PhantomSummoner.prefab"));
		}
	}

	public Transform bodyTrans;

	[HideInInspector]
	public Entity parentEnt;
	[HideInInspector]
	public List<GameObject> playerSummonsList;
	[HideInInspector]
	public Vector2 atkVector;

	private Vector2 currentPos;
	private int delayStopwatchID = 0;
	private int destroyStopwatchID = 0;
	private bool spawnCompleted = false;
	private bool atkStarted = false;
	private bool destroyQueued = false;
	private PhantomOrb currentPO;
	[HideInInspector]
	public string skillID = string.Empty;
	/// <summary>
	/// Rounds left, set to 3 or 4 in Start. The number of orb attack rounds equals this starting
	/// value.
	/// </summary>
	private int maxAtkCount = 3;

	public override void Awake() {
		disablePreventFallCollider = true;
		base.Awake();
	}

	private bool OrbsExist {
		get {
			// Null entries are pruned before counting.
			orbList.RemoveNullValues();
			return orbList.Count > 0;
		}
	}

	private List<PhantomOrb> orbList = new List<PhantomOrb>();

	public override void Start () {
		base.Start();
		maxAtkCount = Globals.RandBool ? 4 : 3;
		FaceTarget(transform.position + (Vector3)atkVector, (int)FaceMode.FACE_ABSOLUTE);
		SetXScale();

		anim.Play("Multicast");
		delayStopwatchID = ChaosStopwatch.Begin(Random.Range(0.15F, 0.3F));
		spriteRenderer.material.SetColor("_OutlineColor", new Color(1F, 1F, 1F, 0.2F));

		currentPos = bodyTrans.position;

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, currentPos);
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Spawn");

		ChaosBurst.Spawn(currentPos, 3);
	}
	
	// Update is called once per frame
	public override void Update () {
		// if destroy queued, just wait for the stopwatch and don't do anything else
		if (destroyQueued) {
			if (ChaosStopwatch.Check(destroyStopwatchID)) {
				DestroySummoner();
			}
			return;
		}

		SetXScale();

		if (!ChaosStopwatch.Check(delayStopwatchID)) {
			return;
		}

		// create orbs
		if (!spawnCompleted) {
			spawnCompleted = true;
			currentPos = transform.position;

			for (int i = 0; i < 3; i++) {
				// Each orb position is clamped by a safe linecast of up to 1.5 units along its
				// rotated vector.
				CreateOrb(currentPos, Globals.GetRotatedCircleVector(3, i, atkVector));
			}
		}
		// orb attack and/or queue destroy after wait time
		else if (!atkStarted) {
			// This branch runs once per round. With a count of 3, orbs attack at counts 3, 2 and
			// 1.
			atkStarted = true;

			if (OrbsExist) {
				QueueOrbAttack();
			}
			else {
				QueueDestroy();
			}
		}
		// orb attack
		else if (maxAtkCount > 0) {
			maxAtkCount--;
			// atkStarted stays false while rounds remain. Example: 2→1 keeps it false, so another
			// round runs; 1→0 sets it, so the next pass queues removal.
			atkStarted = maxAtkCount < 1;
			delayStopwatchID = ChaosStopwatch.Begin(Random.Range(0.5F, 0.625F));
		}
		// queue destroy
		else {
			QueueDestroy();
		}
	}

	private void CreateOrb(Vector2 givenPos, Vector2 givenVec) {
		currentPO = Globals.ChaosInst<PhantomOrb>(PhantomOrb.Prefab, null, Globals.GetSafeLinecastVector(givenPos, givenVec, 1.5F, ChaosCollisions.layerAllWallAndObst));
		// parentEnt must be set by the caller before spawning, because its gameObject is read
		// here.
		currentPO.parentObj = parentEnt.gameObject;
		currentPO.attack.SetAttackInfo(skillCategory, skillID, (int)ChaosAttackSubIDs.BASE, false);
		orbList.Add(currentPO);
	}

	private void QueueOrbAttack() {
		// loop and attack
		for (int i = 0; i < orbList.Count; i++) {
			if (orbList[i] != null) {
				// true only on the last round, so orbs queue their own destruction after that
				// dash.
				orbList[i].Attack(maxAtkCount <= 1);
			}
		}

		// clear list
		if (maxAtkCount <= 1) {
			// The orbs now remove themselves, so the summoner forgets them.
			orbList.Clear();
		}
	}

	private void QueueDestroy() {
		if (destroyQueued == true) {
			return;
		}
		destroyQueued = true;
		// Update waits on this 0.25 s timer before calling DestroySummoner.
		destroyStopwatchID = ChaosStopwatch.Begin(0.25F);
		anim.Play("Cast");
		movement.EndMovement();

		currentPos = bodyTrans.position;

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, currentPos);
		SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", currentPos, 1F);
	}

	private void DestroySummoner() {
		if (gameObject == null) {
			return;
		}

		currentPos = bodyTrans.position;

		PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect").Emit(3, currentPos, ParticleEffectOverrides.StartLifeTime0p25);
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Depart", 0F, Vector2.zero, 1F, 1F, new Vector3(0F, 0F, Random.Range(0F, 360F)));

		SoundManager.PlayAudioWithDistance("EnemyDead", currentPos, null, 24F, -1F, Random.Range(1.1F, 1.2F));

		orbList.Clear();
		Destroy(gameObject);
	}
}
