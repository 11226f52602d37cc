/*
 * Runs a summoned ally that plays a spawn animation and then a wind-up animation, then chases the
 * nearest enemy within attackRange while its attack collider pulses on and off. It is destroyed
 * with a snow burst when its lifetime runs out. Update advances the spawning and windingUp flags,
 * starts the hit, snow and lifetime stopwatches once wind-up ends, and each frame rescales
 * animation speed, move speed, hit interval and spin-sound interval from the lifetime fraction.
 * FixedUpdate switches the collider on and Update switches it off on each hit tick. ExcludeTarget
 * receives the attack's collision events and retires a target after two hits.
 */
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class Snowman : Entity
{
	private bool spawning = true;
	private bool finishedAttacking;
	private bool windingUp = true;
	public float lifeTime;
	public float attackRange;
	private float lifeTimePercentage;
	private int lifeTimeStopwatchID = -1;
	private TargetInfo targetInfo;
	private Collider2D attackCol;
	private AnimationClip atkAnimClip;
	private float defaultAnimClipLen;
	private float defaultMoveSpeed;
	private NumVarStatMod moveSpeedUpMod;
	private Vector3 moveVector;
	private int maxHitCount = 999;
	private float defaultHitCooldownTime = 0.15f;
	private float hitCooldownTime = 0.15f;
	private int hitCDStopwatchID = -1;
	private List<GameObject> excludeTargets;
	[HideInInspector]
	public GameObject parentObject;
	private Transform headTrans;
	private Transform bodyTrans;
	private Transform slashTrans;
	private Transform atkTrans;
	private Vector3 ogSlashPos;
	private Vector3 ogAtkPos;
	private Vector3 ogHeadPos;
	private Vector3 ogBodyPos;
	private Vector3 atkPos;
	/// <summary>
	/// Counts attack collisions per target since that target was last excluded; reaching 2 moves
	/// the target into excludeTargets and resets its count to 0.
	/// </summary>
	private Dictionary<GameObject, int> hitCounters;
	private int maxSnowEffectCount = 999;
	private int snowEffectStopwatchID = -1;
	private float snowEffectTime = 0.25f;
	private int audioStopwatchID = -1;
	private ParticleEffect snowEmitter;
	private float animSpeedMultiplier;
	private static GameObject _prefab;

	/// <summary>
	/// Loaded from the bundle on first access and cached in the static field for every later
	/// instance.
	/// </summary>
	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/Allies/Snowman.prefab");
			}
			return _prefab;
		}
	}

	public override void Awake()
	{
		base.Awake();
		attack = GetComponentInChildren<Attack>();
		attackCol = attack.GetComponent<Collider2D>();
		excludeTargets = new List<GameObject>();
		hitCounters = new Dictionary<GameObject, int>();
		atkAnimClip = anim.GetAnimClip("Attack");
		defaultAnimClipLen = atkAnimClip.length;
		// Baseline read once at Awake; each frame's speed mod is computed from this value rather
		// than from the stat's current value.
		defaultMoveSpeed = movement.moveSpeedStat.CurrentValue;
		headTrans = base.transform.Find("Head");
		ogHeadPos = headTrans.localPosition;
		bodyTrans = base.transform.Find("Body");
		ogBodyPos = bodyTrans.localPosition;
		slashTrans = base.transform.Find("SlashSprite");
		ogSlashPos = slashTrans.localPosition;
		atkTrans = base.transform.Find("AttackBox");
		ogAtkPos = atkTrans.localPosition;
		moveSpeedUpMod = new NumVarStatMod("SnowmanMoveSpeedUpMod", movement.moveSpeedStat.CurrentValue, 10, VarStatModType.OverrideWithMods, false);
	}

	public override void Start()
	{
		base.Start();
		// Every entity the attack collides with is passed to ExcludeTarget for counting.
		attack.entityCollisionEventHandlers += ExcludeTarget;
		snowEmitter = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
		snowEmitter.followTransform = bodyTrans;
		snowEmitter.followOffset = Vector3.up * 1f;
		snowEmitter.Play();
		SoundManager.PlayAudioWithDistance("SummonSnowman", base.transform.position);
	}

	public override void Update()
	{
		base.Update();
		if (spawning)
		{
			// The spawn animation must finish before wind-up starts, and nothing else in Update
			// runs during this phase.
			if (anim.AnimPlayed())
			{
				spawning = false;
				anim.Play("WindUp");
			}
			return;
		}
		if (windingUp)
		{
			if (!anim.AnimPlayed())
			{
				return;
			}
			windingUp = false;
			// The stopwatches start only when wind-up ends, so lifetime and hit timing count from
			// the first attacking frame.
			hitCDStopwatchID = ChaosStopwatch.Begin(hitCooldownTime, true, hitCooldownTime, maxHitCount - 1);
			snowEffectStopwatchID = ChaosStopwatch.Begin(snowEffectTime, true, snowEffectTime, maxSnowEffectCount - 1);
			lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
		}
		lifeTimePercentage = ChaosStopwatch.GetTimePercentage(lifeTimeStopwatchID);
		// Once the lifetime fraction reaches 1, the object is destroyed and three debris bursts of
		// 10, 6 and 6 particles are emitted 1, 1 and 2 units above it.
		if (lifeTimePercentage >= 1f)
		{
			Object.Destroy(base.gameObject);
			PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(10, base.transform.position + Vector3.up);
			PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(6, base.transform.position + Vector3.up * 1f);
			PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(6, base.transform.position + Vector3.up * 2f);
			return;
		}
		animSpeedMultiplier = 1f;
		// LerpWithRange derives the multiplier from the lifetime fraction in two halves, with
		// endpoint values 2 and 0.66 for the first half and 0.66 and 2 for the second. A larger
		// multiplier lengthens the hit interval and the target attack clip length and lowers move
		// speed.
		if (lifeTimePercentage > 0.5f)
		{
			animSpeedMultiplier = Globals.LerpWithRange(0.5f, 1f, lifeTimePercentage, 0.66f, 2f);
		}
		else
		{
			animSpeedMultiplier = Globals.LerpWithRange(0f, 0.5f, lifeTimePercentage, 2f, 0.66f);
		}
		// Speed is inverse to the multiplier: with a base speed of 4, a multiplier of 2 gives 4 /
		// 2 * 0.75 = 1.5, and 0.66 gives about 4.55.
		moveSpeedUpMod.modValue = defaultMoveSpeed / animSpeedMultiplier * 0.75f;
		movement.moveSpeedStat.AddMod(moveSpeedUpMod);
		if (ChaosStopwatch.Check(audioStopwatchID))
		{
			// Mathf.Lerp clamps t to 0..1, so the spin-sound gap is 0.25 s at a multiplier of 2
			// and about 0.08 s at 0.66.
			audioStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0f, 0.25f, animSpeedMultiplier * 0.5f));
			SoundManager.PlayAudioWithDistance("StandardSpinSingle", base.transform.position);
		}
		// Examples: 0.15 * 1 * 1.75 = 0.2625 s at a multiplier of 1, 0.525 s at 2, and about 0.17
		// s at 0.66.
		hitCooldownTime = defaultHitCooldownTime * animSpeedMultiplier * 1.75f;
		ChaosStopwatch.SetIntervalTime(hitCDStopwatchID, hitCooldownTime);
		anim.AdjustAnimSpeed(atkAnimClip, defaultAnimClipLen * animSpeedMultiplier);
		StopwatchState snowEffectState = ChaosStopwatch.CheckInterval(snowEffectStopwatchID);
		if (snowEffectState == StopwatchState.Ready)
		{
			PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(2, base.transform.position + Vector3.up);
		}
		switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID))
		{
		// Each interval tick switches the collider off, and FixedUpdate switches it back on at the
		// next physics step.
		case StopwatchState.Ready:
			attackCol.enabled = false;
			break;
		// finishedAttacking stops FixedUpdate from re-enabling the collider, and disabling the
		// component stops its Update, FixedUpdate and LateUpdate calls.
		case StopwatchState.Done:
			finishedAttacking = true;
			attackCol.enabled = false;
			base.enabled = false;
			break;
		}
		// The search skips excluded targets first. If nothing else is in range, the list is
		// cleared and the search is repeated, so a twice-hit enemy can be chosen again when it is
		// the only one left.
		if (targetInfo == null || targetInfo.transform == null)
		{
			targetInfo = GetClosestTarget(GameController.enemies, base.transform.position, attackRange, false, excludeTargets, parentObject);
			if (targetInfo == null)
			{
				excludeTargets.Clear();
				targetInfo = GetClosestTarget(GameController.enemies, base.transform.position, attackRange, false, null, parentObject);
			}
			if (targetInfo == null)
			{
				return;
			}
		}
		movement.MoveToTarget(targetInfo.transform.position, 1f);
	}

	private void OnDestroy()
	{
		ChaosStopwatch.Stop(hitCDStopwatchID);
		if (snowEmitter != null)
		{
			snowEmitter.Stop();
		}
		SoundManager.PlayAudioWithDistance("SummonSnowman", base.transform.position);
	}

	private void FixedUpdate()
	{
		// Runs every physics step while attacking, undoing the switch-off that Update makes on
		// each hit tick.
		if (!spawning && !windingUp && !finishedAttacking)
		{
			attackCol.enabled = true;
		}
	}

	private void LateUpdate()
	{
		if (!spawning && !windingUp)
		{
			// The normalized move vector is scaled by 0.125, which puts the body 0.125 and the
			// head 0.25 from their starting local positions; a zero move vector leaves both at
			// their start.
			atkPos = movement.moveVector.normalized * 0.125f;
			headTrans.transform.localPosition = atkPos * 2f + ogHeadPos;
			bodyTrans.transform.localPosition = atkPos + ogBodyPos;
			atkTrans.transform.localPosition = new Vector3(0f, 0.25f, 0f);
			slashTrans.transform.localPosition = atkPos + ogBodyPos;
		}
	}

	private void ExcludeTarget(Entity otherEntity)
	{
		// Already excluded entities are ignored. Otherwise the count reaches 2 on the second
		// collision, which excludes the entity, resets its count and clears targetInfo so Update
		// picks another target.
		if (otherEntity != null && !excludeTargets.Contains(otherEntity.gameObject))
		{
			if (hitCounters.ContainsKey(otherEntity.gameObject))
			{
				hitCounters[otherEntity.gameObject]++;
			}
			else
			{
				hitCounters[otherEntity.gameObject] = 1;
			}
			if (hitCounters[otherEntity.gameObject] >= 2)
			{
				excludeTargets.Add(otherEntity.gameObject);
				hitCounters[otherEntity.gameObject] = 0;
				targetInfo = null;
			}
		}
	}

	/// <summary>
	/// Emits 5 debris particles at each of the body's upper-right and upper-left offsets and 2
	/// units above the head.
	/// </summary>
	public void SpawnArmsAndFaceEffect()
	{
		PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(5, bodyTrans.position + Globals.Vector3UpRight);
		PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(5, bodyTrans.position + Globals.Vector3UpLeft);
		PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(5, headTrans.position + Vector3.up * 2f);
	}
}
