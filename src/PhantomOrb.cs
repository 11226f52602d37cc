/*
 * Drives an orb that, on each Attack call, picks a random enemy within 9 units, spins its sprite
 * toward it during a short windup and then dashes at it with its attack collider on. Update runs
 * the windup, the attack start and destruction. FixedUpdate runs the dash and, when it ends, plays
 * the winddown and disables the collider. An 8-second lifetime timer removes the orb while no
 * destroy is queued. If Attack is passed true, the orb destroys itself 0.4 s after that dash ends.
 * If no target is found, it is destroyed at once.
 */
using System.Collections.Generic;
using Chaos.ListExtensions;
using UnityEngine;

public class PhantomOrb : Entity {
	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PhantomOrb.prefab"));
		}
	}

	public Transform bodyTrans;

	[HideInInspector]
	public GameObject parentObj;
	[HideInInspector]
	public List<GameObject> playerSummonsList;

	private List<GameObject> targetList;
	private TargetInfo targetInfo;
	private float windLerpValue = 0F;
	private int windupStopwatchID = 0;
	private int lifeStopwatchID = 0;
	private Vector2 currentPos;
	private Vector2 atkVector;
	private float originAngle = 0F;
	private float targetAngle = 0F;
	private bool atkStarted = false;
	private bool atkCompleted = false;
	private bool roteCompleted = false;
	private bool destroyQueued = false;
	/// <summary>
	/// Stays -1 until FixedUpdate begins the 0.4 s countdown after a final dash.
	/// </summary>
	private int destroyStopwatchID = -1;

	public override void Awake() {
		disablePreventFallCollider = true;
		base.Awake();
	}

	public override void Start () {
		anim.Play("ChargeWindup");
		originAngle = spriteRenderer.transform.localEulerAngles.z;
		currentPos = bodyTrans.position;

		ChaosBurst.Spawn(currentPos, 5);
		SoundManager.PlayWithDistAndSPR("ChaosFormShort", currentPos, 1F);

		spriteRenderer.material.SetColor("_OutlineColor", new Color(1F, 1F, 1F, 0.2F));

		lifeStopwatchID = ChaosStopwatch.Begin(8F);
	}

	public override void Update () {
		// The lifetime is enforced only while no destroy is queued, so an orb on its final dash is
		// not cut short.
		if (!destroyQueued && ChaosStopwatch.Check(lifeStopwatchID)) {
			DestroyOrb();
		}

		// lerp to target angle
		else if (!atkCompleted) {
			// windup spin animation
			if (!roteCompleted) {
				// windLerpValue runs from 0 to 1 over the windup. Example: halfway through a 0.2 s
				// windup, the sprite sits halfway between originAngle and targetAngle.
				windLerpValue = ChaosStopwatch.GetTimePercentage(windupStopwatchID);
				anim.Play("ChargeWindup", -1, windLerpValue);
				spriteRenderer.transform.localEulerAngles = new Vector3(0F, 0F, Mathf.Lerp(originAngle, targetAngle, windLerpValue));

				// Once this is set, the next Update enables the attack collider and FixedUpdate
				// starts the dash.
				roteCompleted = windLerpValue >= 1F ? true : false;
			}
			// attack begin
			else if (!atkStarted) {
				atkStarted = true;
				attack.collider.enabled = true;
				SoundManager.PlayWithDistAndSPR("ChaosFormShort", bodyTrans.position, 1F);
			}
		}
		else if (destroyQueued && ChaosStopwatch.Check(destroyStopwatchID)) {
			DestroyOrb();
		}
	}

	public override void FixedUpdate() {
		if (atkStarted && !atkCompleted) {
			// A true result from DashToTarget is treated as the dash being finished.
			if (movement.DashToTarget()) {
				atkCompleted = true;
				anim.Play("ChargeWinddown");
				movement.EndMovement();
				movement.MoveToMoveVector(10F);
				//move only stuff
				attack.collider.enabled = false;

				// The destroy countdown starts only here, so a final attack still completes its
				// dash before the 0.4 s wait.
				if (destroyQueued) {
					destroyStopwatchID = ChaosStopwatch.Begin(0.4F);
				}
			}
		}
	}

	public void DestroyOrb() {
		if (gameObject == null) {
			return;
		}
		currentPos = bodyTrans.position;
		ChaosBurst.Spawn(currentPos, 5);
		PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, currentPos);
		SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", currentPos, 1F);
		SoundManager.PlayAudioWithDistance("TornadoEnd", currentPos, null, 24F, 0.15F, Random.Range(1.1F, 1.2F));
		Destroy(gameObject);
	}

	/// <summary>
	/// Clears the three phase flags so the same orb can be aimed and launched again on each call.
	/// </summary>
	public void Attack(bool givenDestroy = false) {
		if (!FindTarget()) {
			DestroyOrb();
			return;
		}

		atkStarted = false;
		atkCompleted = false;
		roteCompleted = false;
		destroyQueued = givenDestroy;

		movement.EndMovement();
		movement.moveVector = atkVector;
		movement.dashVector = atkVector;
		attack.knockbackOverwriteVector = atkVector;

		originAngle = spriteRenderer.transform.localEulerAngles.z;
		// The spin target is the z angle of the attack direction. Windup starts from the sprite's
		// current angle.
		targetAngle = Globals.GetRotationVector(atkVector).z;
		windupStopwatchID = ChaosStopwatch.Begin(Random.Range(0.15F, 0.25F));
		SoundManager.PlayAudioWithDistance("LaserOrbWindup", bodyTrans.position, null, 24F, 0.1F, SoundManager.StandardPitchRange);
	}

	private bool FindTarget() {
		// Searches GameController.enemies within 9 units of the orb.
		targetList = Entity.GetAllTargetsInRange(GameController.enemies, transform.position, 9F, false, playerSummonsList, parentObj, true, ChaosCollisions.layerAllWallAndObst);
		if (targetList != null && targetList.Count > 0) {
			// One target is chosen at random from the results, and the list is then cleared.
			targetInfo = Entity.GetTargetInfoFromObject(targetList[Random.Range(0, targetList.Count)]);
			targetList.Clear();

			if (targetInfo != null) {
				// Unit direction from the orb to the target. Example: a target offset (3,4) gives
				// (0.6,0.8).
				atkVector = (targetInfo.position - transform.position).normalized;
				return true;
			}
		}
		return false;
	}
}
