/*
 * Drives a mage enemy with a cooldown-gated spread shot and two summoning skills. The "Attack"
 * state checks a 3.25 s cooldown and hands off to the spread shot by name. The spread shot charges
 * effects over a cast time, then fires five short-lived arrows from consecutive slots of a 30-slot
 * circle while the mage recoils backward. The tornado skill draws a casting circle and then spawns
 * a tornado at the mage. The twister skill grows a wind-ball effect during windup and then
 * launches a twister along the aim.
 */
using UnityEngine;
using Chaos;

public class WindMage : Mage
{
	public WindMage() : base()
	{
	}

	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
		fsm.AddState(new Enemy.RepositionState("Reposition", fsm, this));

		fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
		fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
		// attackStateName must match the name registered on the next line, or the hand-off has no
		// state to enter.
		fsm.AddState(new BaseAttackCheckState("Attack", fsm, this) { attackCD = 3.25f, attackStateName = "WindMageMultiShot" });
		fsm.AddState(new WindMageSpreadShotState("WindMageMultiShot", fsm, this));
		fsm.AddState(new WindMageSummonTwister("WindMageSummonTwister", fsm, this, 1, 5, 0, 9f, 7f));
		fsm.AddState(new WindMageSummonTornadoState("WindMageSummonTornado", fsm, this, 2, 5, 0, 4.25f, 8f));

		fsm.ChangeState(fsm.defaultStateName);
	}

	public class WindMageSpreadShotState : BaseSpreadShotState
	{
		#region Variables
		private Vector3 shootVector;
		private Vector3 effectPos;

		private ParticleEffect miniTornadoEffect;
		private ParticleEffect spinBurstEffect;
		private DustSuctionEffect dustSuctionEffect;
		private float castTime;
		private float effectTime;
		#endregion

		public WindMageSpreadShotState(string newName, FSM newFSM, Enemy newEnt)
			: base(newName, newFSM, newEnt,
				  0, 0, 0, 0, 0, false)
		{
			projectilePrefab = MultiShotArrow.Prefab;
			castingAnimName = "PBAoE";
			projectileCount = 5;
			holdTime = 0;
			totalPositionCount = 30;
			spawnRange = 0.125f;
		}

		public override void OnExit()
		{
			base.OnExit();
			if (miniTornadoEffect != null)
				miniTornadoEffect.Stop();
			if (spinBurstEffect != null)
				spinBurstEffect.Stop();
			if (dustSuctionEffect != null)
				dustSuctionEffect.Stop();
		}

		/// <summary>
		/// Recoils away from the target at speed 7 and stops the charge effects early. The effects
		/// are dereferenced without null checks, so InitalizeAttack must already have run.
		/// </summary>
		public override void FireAllProjectiles()
		{
			base.FireAllProjectiles();
			parent.movement.moveVector = -targetVector;
			parent.movement.MoveToMoveVector(7);

			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(60, 0.25f, 
				-1, -1, parent.transform.position);

			miniTornadoEffect.Stop();
			spinBurstEffect.Stop();
			dustSuctionEffect.Stop();

			SoundManager.PlayWithDistAndSPR("WindArrowEnd", parent.transform.position);
		}

		public override void InitalizeAttack()
		{
			base.InitalizeAttack();
			// With a StdWindupTime of 1, the cast lasts 1.75 s and the effects play for 1.4 s, so
			// they wind down before the shot.
			castTime = StdWindupTime * 1.75f;
			effectTime = castTime * 0.8f;

			castStopwatchID = ChaosStopwatch.Begin(castTime);
			shootVector = Globals.GetRotationVector(targetVector);
			effectPos = parent.hurtBoxTransform.position + targetVector.ToVector3() * 0.5f;

			miniTornadoEffect = PoolManager.GetPoolItem<ParticleEffect>("MiniTornadoEffect");
			miniTornadoEffect.Play(14, effectPos, playTime: effectTime, localEulerAngles: shootVector);

			spinBurstEffect = PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst");
			spinBurstEffect.Play(4, effectPos, playTime: effectTime, localEulerAngles: shootVector);

			dustSuctionEffect = PoolManager.GetPoolItem<DustSuctionEffect>();
			dustSuctionEffect.Play(60, effectPos, playTime: effectTime, localEulerAngles: shootVector);
		}

		/// <summary>
		/// Returns false until the cast stopwatch finishes. positionCount keeps rising across
		/// volleys and the modulo wraps it, so starting at 28 uses slots 28, 29, 0, 1, 2.
		/// </summary>
		public override bool CreateAllProjectiles()
		{
			if (!ChaosStopwatch.Check(castStopwatchID))
				return false;

			for (int i = 0; i < projectileCount; i++)
			{
				projectileList.Add(CreateProjectile
					(Globals.GetRotatedCircleVector(totalPositionCount, (positionCount % totalPositionCount), targetVector)));

				positionCount++;
			}

			return true;
		}

		public override void ExtraCreateSettings(Projectile givenProj)
		{
			// A flight of 0.275 s at speed 5 gives each arrow a reach of about 1.4.
			givenProj.flyTime = 0.275f;
			givenProj.moveSpeed = 5.0f;
			givenProj.RefreshFlightTime();
		}
	}

	public class WindMageSummonTornadoState : SkillState
	{
		public WindMageSummonTornadoState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			castingAnimName = "PBAoE";
		}

		#region Variables
		private CastingCircle castingCircle;
		private Tornado currentST;
		#endregion

		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.PlayDirectional(castingAnimName);

			windupTime = StdWindupTime * 1.5f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);

			// The circle is attached to the mage and runs for the whole windup.
			castingCircle = CastingCirclePool.Spawn("Draw", parent.transform.position, true, parent.gameObject, true, true, windupTime, 3.5f, 3.5f, CastingCircle.enemyColor, windupTime * 0.8f);
		}

		public override void WindupUpdate()
		{
			base.WindupUpdate();
			parent.anim.PlayDirectional(castingAnimName);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			parent.anim.PlayDirectional(castingAnimName, -1, 0.5f);

			currentST = ChaosInst<Tornado>(Tornado.Prefab, parent.hurtBoxTransform.position);
			currentST.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			// Unlike the lancer slam's single-hit tornado, this one may hit up to five times.
			currentST.maxHitCount = 5;
		}

		public override void OnExit()
		{
			base.OnExit();
			// The circle is reset only if the state ends before windup completes. After a full
			// windup it is left to run out, and the reference is dropped either way.
			if (!windupComplete && castingCircle != null)
				castingCircle.Reset();
			castingCircle = null;
		}
	}

	public class WindMageSummonTwister : SkillState
	{
		public WindMageSummonTwister(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			castingAnimName = "Drop";
		}

		#region Variables
		private Twister currentTW;
		private ParticleEffect wbEffect;
		private static Vector3 effectOffset = Vector3.up * 2f;
		/// <summary>
		/// Spaces the dust rings: WindupUpdate emits one only while this stopwatch is idle and then
		/// sets it running again.
		/// </summary>
		private ChaosQuickStopwatch effectStopwatch = new ChaosQuickStopwatch(0.25f);
		#endregion

		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.PlayDirectional(castingAnimName);

			windupTime = StdWindupTime * 1.25f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);

			wbEffect = PoolManager.GetPoolItem<ParticleEffect>("WindBallSmallEffect");
			wbEffect.followTransform = parent.hurtBoxTransform;
			wbEffect.followOffset = effectOffset;
			wbEffect.reqFollowTrans = true;
			wbEffect.Play(0.5f, parent.hurtBoxTransform.position + effectOffset, ParticleEffectOverrides.LayerOverlayDoodad);
		}

		public override void WindupUpdate()
		{
			// Emission rate rises with windup progress but is capped at 80 percent of the lerp, so
			// a full windup gives 0.5 + 0.8 × 99.5 = 80.1.
			wbEffect.effectEmitter.emissionRate = Mathf.Lerp(0.5f, 100, ChaosStopwatch.GetTimePercentage(windupStopwatchID) * 0.8f);
			if (!effectStopwatch.IsRunning)
			{
				effectStopwatch.IsRunning = true;
				PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, -1, -1, parent.transform.position);
			}

			parent.anim.PlayDirectional(castingAnimName);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			parent.anim.PlayDirectional(castingAnimName, -1, 0.5f);

			currentTW = ChaosInst<Twister>(Twister.Prefab, parent.hurtBoxTransform.position);
			currentTW.parentObject = parent.gameObject;
			currentTW.parentEntity = parent;
			currentTW.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);

			currentTW.moveVector = targetVector;
			// Relative to the prefab, the twister is faster by an eighth, lives half as long,
			// ignores walls for 0.16 s and is limited to five hits.
			currentTW.moveSpeed *= 1.125f;
			currentTW.flyTime *= 0.5f;
			currentTW.SetTimedIgnoreWalls(0.16f);

			currentTW.useSetAtkCount = true;
			currentTW.atkCount = 5;

			wbEffect.Stop();
			PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5, currentTW.transform.position);
		}

		public override void OnExit()
		{
			base.OnExit();
			if (wbEffect != null)
				wbEffect.Stop();
		}
	}
}
