/*
 * A water minion that uses the shared minion idle, follow-parent, move-to-enemy, hurt and dead
 * states, plus its own Attack. Attack captures the target's hurt box position on entry and waits a
 * wind-up. It then fires a fan of projectiles from its own hurt box toward that point, recoils
 * backward with a dash, and plays effects, camera shake and sound. After an exit delay it returns
 * to Idle. Start retunes the attack for enemy and empowered variants. The prefab is loaded on
 * first access and cached.
 */
using UnityEngine;
using System;


public class WaterMinion : BasicMinion
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/WaterMinion.prefab")); } }

    /// <summary>
    /// Number of projectiles, spacing value passed to the fan rotation, wind-up delay, and
    /// post-shot delay. Start may overwrite these.
    /// </summary>
    int atkCount = 5;
    int atkSpread = 25;
    float atkWindTime = 0.25f;
    float atkExitTime = 1f;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        // Shared states
        fsm.AddState(new MinionIdleState("Idle", fsm, this) {
			animName = "Idle"
		});

		fsm.AddState(new FollowParentState("FollowParent", fsm, this) {
			animName = "Run"
		});

		fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) {
			animName = "Run"
		});

        // Unique states
        fsm.AddState(new WaterMinionAttackState("Attack", fsm, this));

        // Death and shared states
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
		fsm.AddState(new MinionDeadState("Dead", fsm, this) {
			deadAudioID = "AquaPrisonLoop"
		});
        // Unlike VineMinion, there is no Spawn state; the machine starts directly in Idle.
        fsm.ChangeState(fsm.defaultStateName);
    }
    
    public override void Start()
    {
        base.Start();
        // The enemy branch wins over empowered: an empowered enemy still gets 3 slower shots with
        // the default spread of 25.
        if (isEnemy)
        {
            atkCount = 3;
            atkWindTime = 0.35f;
            atkExitTime = 2f;
        }
        else if (isEmpowered)
        {
            atkCount = 7;
            atkSpread = 28;
        }
    }

    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        WaterDropEmitter.EmitCircle(givenPosition + Vector2.up, 2, 18, 1f);
        SoundManager.PlayAudioWithDistance("AquaVortex", givenPosition + Vector2.up, null, 24f, -1f, UnityEngine.Random.Range(1.15f, 1.25f));
    }

    public void PlayDeadEffects()
    {
        PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, spriteRenderer.transform.position);
        SoundManager.PlayAudioWithDistance("AquaPrisonImpact", spriteRenderer.transform.position);
    }

    public class WaterMinionAttackState : State<WaterMinion>
    {
        Vector2 atkPosition;
        Vector2 targetPosition;
        Vector2 targetVector;
        int delayStopwatchID;
        bool atkCompleted;
        WaterMinionProjectile currentWP;

        public WaterMinionAttackState(string newName, FSM newFSM, WaterMinion newEnt) : base (newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            // The target point is fixed at entry, so the shot goes where the target was, not where
            // it moves during the wind-up.
            targetPosition = parent.closestTargetInfo.hurtBoxTransform.position;
            delayStopwatchID = ChaosStopwatch.Begin(parent.atkWindTime);
            atkCompleted = false;
        }

        public override void Update()
        {
            // One stopwatch ID serves both phases: first the atkWindTime wind-up, then the
            // atkExitTime delay started after firing.
            if (!ChaosStopwatch.Check(delayStopwatchID))
                return;

            if (!atkCompleted)
            {
                atkCompleted = true;
                atkPosition = parent.hurtBoxTransform.position;
                Vector2 atkVector = (targetPosition - atkPosition).normalized;
                ShootProjectiles(atkPosition, atkVector);
                delayStopwatchID = ChaosStopwatch.Begin(parent.atkExitTime);
                parent.anim.Play("Attack",-1,0f);
                // The recoil dash goes opposite the shot direction, at dash speed.
                parent.movement.moveVector = -atkVector;
                parent.movement.MoveToMoveVector(parent.movement.dashSpeedStat.CurrentValue, false);
                WaterDropEmitter.EmitCircle(parent.transform.position, 1, 8, 0.25f);
                PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, atkPosition + atkVector * 0.15f, null, Globals.GetRotationVector(atkVector));
                PoolManager.GetPoolItem<WaterDropEmitter>().Emit(10, parent.transform.position, WaterDropEmitter.LargeWaterExplosionOverride);
                CameraController.ShakeCamera(0.3f);
                SoundManager.PlayAudioWithDistance("AquaBeamStart", parent.transform.position, null, ChaosManager.data.audioMaxDistance, -1f, UnityEngine.Random.Range(1.15f, 1.25f));
            }
            else
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }

        void ShootProjectiles(Vector2 givenPosition, Vector2 givenVector)
        {
            // The loop runs from -m to m, where m is floor(atkCount / 2), giving 2m + 1 shots: 5
            // gives 5, 7 gives 7 and 3 gives 3, while an even count such as 4 gives 5. The indices
            // are symmetric around 0, the middle shot.
            int startMultiplier = (Mathf.FloorToInt(parent.atkCount * 0.5f));

            for (int i = -startMultiplier; i <= startMultiplier; i++)
			{
				targetVector = Globals.GetRotatedCircleVector(parent.atkSpread, i, givenVector);

				currentWP = Globals.ChaosInst<WaterMinionProjectile>(WaterMinionProjectile.Prefab, parent.transform.parent, givenPosition, Globals.GetRotationQuaternion(targetVector));
				currentWP.parentObject = parent.gameObject;
				currentWP.attackBox.SetAttackInfo(parent.skillCategory, parent.skillID);
                // Each projectile's knockback follows its own fan direction rather than the base
                // aim.
                currentWP.attackBox.knockbackOverwriteVector = targetVector;
				currentWP.moveVector = targetVector;
				currentWP.Show();
            }
        }
    }
}
