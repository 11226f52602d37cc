/*
 * Drives a translucent rogue that dashes with a circular hitbox and then either strikes or
 * vanishes. If the dash touches a non-Destructible entity, OnTargetHit bounces the rogue away.
 * After the bounce, Update aims the box attack at the target twice, raising its attack level
 * between the two strikes, then dashes backward and queues removal. If nothing is hit, it crouches
 * and queues removal. FixedUpdate only detects when a dash ends. Update sequences the steps
 * through a delay stopwatch, and removal waits on a quick stopwatch that switches to a stealth
 * animation at 60% of its time.
 */
using UnityEngine;
using Rewired;

public class PhantomRogue : Entity {
	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PhantomRogue.prefab"));
		}
	}

	public Transform bodyTrans;
	public Attack atkCircle;
	public Attack atkBox;

	private Vector2 initDashVec;
	private Vector2 currentPos;
	private int delayStopwatchID = 0;
	private bool dashCompleted = false;
	private bool atkStarted = false;
	private bool atkCompleted = false;
	private bool animPlayed = false;
	private bool destroyQueued = false;
	private bool targetHit = false;
	private Entity targetEntity;
	private Vector2 atkVector = new Vector2();
	private Vector3 roteVector = new Vector3();
	/// <summary>
	/// Defaults to 0.25 s. It is shortened to 0.15 s before the backward exit dash.
	/// </summary>
	private ChaosQuickStopwatch destroyStopwatch = new ChaosQuickStopwatch(0.25F);

	public override void Awake() {
		disablePreventFallCollider = true;
		base.Awake();
	}

	public override void Start() {
		base.Start();
		StartDash(initDashVec);
		// Removing before adding ensures the handler is never subscribed twice.
		atkCircle.entityCollisionEventHandlers -= OnTargetHit;
		atkCircle.entityCollisionEventHandlers += OnTargetHit;
		atkCircle.knockbackOverwriteVector = initDashVec;
		atkCircle.collider.enabled = true;
		spriteRenderer.material.SetColor("_OutlineColor", new Color(1F, 1F, 1F, 0.2F));
		currentPos = bodyTrans.position;

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, currentPos);
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Spawn");
		SoundManager.PlayWithDistAndSPR("StandardDash", currentPos, 1F);
	}

	public override void Update () {
		// if destroy queued, just wait for the stopwatch and don't do anything else
		if (destroyQueued) {
			// When the quick stopwatch stops running, its delay has elapsed.
			if (!destroyStopwatch.IsRunning) {
				DestroyRogue();
			}
			else if (!animPlayed && destroyStopwatch.TimePercentage >= 0.6F) {
				animPlayed = true;
				anim.Play("StealthNoColorChange");
			}
			return;
		}

		// if dash not completed, skip everything
		if (!dashCompleted) {
			return;
		}

		SetXScale();

		// This waits for the 0.15 s delay begun by StartDash, or the 0.1 s delay after a strike.
		if (!ChaosStopwatch.Check(delayStopwatchID)) {
			return;
		}

		// check if hit first
		if (!atkStarted) {
			atkStarted = true;
			// Missed dash: the rogue crouches and leaves without striking.
			if (!targetHit) {
				anim.Play("Crouch", -1, 1F);
				QueueDestroy();
				return;
			}
			else {
				// If the target has no hurtbox transform, atkVector keeps its previous value.
				if (targetEntity.hurtBoxTransform != null) {
					atkVector = (targetEntity.hurtBoxTransform.position - atkBox.transform.position).normalized;
				}
				FaceTarget(transform.position + (Vector3)atkVector, (int)FaceMode.FACE_ABSOLUTE);
				SetXScale();

				anim.Play("Attack", -1, 0.4F);

				atkBox.knockbackOverwriteVector = atkVector;

				roteVector = Globals.GetRotationVector(atkVector);
				// Mirrors the z rotation when the rogue faces left.
				if (!isFacingRight) {
					roteVector.z *= -1F;
				}
				atkBox.transform.localEulerAngles = roteVector;
				delayStopwatchID = ChaosStopwatch.Begin(0.1F);
				SoundManager.PlayAudioWithDistance("RogueAttack", transform.position, null, 24F, -1F, Random.Range(1F, 1.1F));
			}
		}
		else if (!atkCompleted) {
			// Clearing atkStarted makes the next Update strike again toward the target, now at the
			// raised level. That step sets atkStarted again, so the following pass reaches the
			// exit branch.
			atkCompleted = true;
			atkStarted = false;
			atkBox.ChangeAttackInfoLevel((int)ChaosAttackSubIDs.BASE_PLUS_TWO);
		}
		else {
			// Sets up a slower, shorter dash backward from the strike. FixedUpdate destroys the
			// rogue as soon as it ends, or the 0.15 s quick stopwatch does so first.
			animPlayed = true;
			movement.dashSpeedStat.SetInitialBaseValue(10F);
			movement.dashDurationStat.SetInitialBaseValue(0.2F);
			StartDash(-atkVector, true);
			destroyStopwatch.SetDelay(0.15F);
			QueueDestroy();
		}
	}

	public override void FixedUpdate() {
		if (!dashCompleted) {
			if (movement.DashToTarget()) {
				dashCompleted = true;
				// instantly destroy after the dash if already queued
				if (destroyQueued) {
					DestroyRogue();
					return;
				}
				else {
					anim.Play("Crouch", -1, 1F);
					atkCircle.collider.enabled = false;
					atkCircle.entityCollisionEventHandlers -= OnTargetHit;
					// After a missed dash, the move vector is set back to the original dash
					// direction.
					if (!targetHit) {
						movement.moveVector = initDashVec;
						movement.MoveToMoveVector(0F);
					}
				}
			}
		}
	}

	private void StartDash(Vector2 givenVec, bool isReverse = false) {
		// For a reverse dash the rogue faces opposite the movement, so it backs away while still
		// facing forward.
		FaceTarget(transform.position + ((Vector3)givenVec * (isReverse ? -1 : 1)), (int)FaceMode.FACE_ABSOLUTE);
		SetXScale();
		anim.Play(isReverse ? "BackDash" : "Dash");
		movement.dashVector = givenVec;
		dashCompleted = false;
		// Every dash restarts the 0.15 s delay that Update waits on once the dash is done.
		delayStopwatchID = ChaosStopwatch.Begin(0.15F);
	}

	private void OnTargetHit(Entity entity) {
		// Only the first non-Destructible entity counts, and null is ignored.
		if (targetHit || entity == null || entity is Destructible) return;

		targetHit = true;
		targetEntity = entity;
		movement.EndMovement();
		atkCircle.entityCollisionEventHandlers -= OnTargetHit;
		// The bounce dash uses speed 27 instead of the prefab's base value.
		movement.dashSpeedStat.SetInitialBaseValue(27F);
		// Bounce direction is opposite the dash direction, jittered by a random unit-circle offset, e.g.
		// (1,0)*-2 + (0.5,0.5) → about (-0.95,0.32).
		StartDash(((initDashVec * -2F) + Random.insideUnitCircle).normalized, true);
	}

	private void QueueDestroy() {
		if (destroyQueued == true) {
			return;
		}
		destroyQueued = true;
		destroyStopwatch.IsRunning = true;
		// Unsubscribing stops later contacts from triggering a bounce once removal is queued.
		atkCircle.entityCollisionEventHandlers -= OnTargetHit;
	}

	private void DestroyRogue() {
		if (gameObject == null) {
			return;
		}

		currentPos = bodyTrans.position;

		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, currentPos);
		PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect").Emit(1, currentPos, ParticleEffectOverrides.StartLifeTime0p25);
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(currentPos, "Depart", 0.3F);
		SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", currentPos, null, 24F, 0.2F, SoundManager.StandardPitchRange);
		SoundManager.PlayAudioWithDistance("EnemyDead", currentPos, null, 24F, 0.2F, Random.Range(1.1F, 1.2F));

		Destroy(gameObject);
	}

	public static void Create(Vector2 givenPos, Vector2 givenVec, string givenCat, string givenID) {
		// The spawn point is found with a safe linecast up to 0.75 units along givenVec against
		// walls and obstacles.
		PhantomRogue summoner = Globals.ChaosInst<PhantomRogue>(Prefab, null, Globals.GetSafeLinecastVector(givenPos, givenVec, 0.75F, ChaosCollisions.layerAllWallAndObst));
		summoner.initDashVec = givenVec;
		summoner.atkCircle.SetAttackInfo(givenCat, givenID, (int)ChaosAttackSubIDs.BASE, false);
		// The box starts at DELAYED_ONE and is raised to BASE_PLUS_TWO between its two strikes.
		// The circle keeps BASE.
		summoner.atkBox.SetAttackInfo(givenCat, givenID, (int)ChaosAttackSubIDs.DELAYED_ONE, false);
	}
}
