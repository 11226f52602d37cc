/*
 * Defines a zone enemy that lobs a volley of fireballs around itself, plus hurt and death states
 * that add metal debris, smoke and metallic sounds. InitFSM lets the base set up the machine, adds
 * the attack and fall states, and swaps in the custom hurt and dead states by name. On entry the
 * attack state plays a burst and a charge sound. It cuts the sound when the volley starts, throws
 * one fireball per stopwatch tick to a random nearby point, and hands control back to the base
 * attack once the ticks run out.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class FlameZoneEnemy : ZoneEnemy
{
    public FlameZoneEnemy() : base() { }

    public override void InitFSM()
    {
        // The base call comes first because the states below are added to, and replaced in, the
        // fsm it sets up.
        base.InitFSM();

        fsm.AddState(new FlameZoneAttackState("Attack", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.ReplaceState(new FlameZoneHurtState("Hurt", fsm, this));
        fsm.ReplaceState(new FlameZoneDeadState("Dead", fsm, this));
    }

    #region Animation Funcs
    public void PlayFootstep()
    {
        // The pitch is drawn between 1.5 and 2 on every call, so consecutive footsteps vary.
        SoundManager.PlayAudioWithDistance("MetalFootstep", this.transform.position, null, 24, -1, UnityEngine.Random.Range(1.5f, 2f));
    }
    #endregion
    #region State-Specific
    public class FlameZoneAttackState : ZoneAttackState
    {
        private ThrownFireball currentFB;

        private int atkStopwatchID;
        /// <summary>
        /// These defaults are overwritten in the constructor from the enemy's difficulty.
        /// </summary>
        private int atkCount = 3;
        private float atkInterval = 0.5f;
        private bool atkStarted;

        private Vector3 baseOffset;
        private Vector3 leftOffset;
        private Vector3 rightOffset;

        private Vector2 currentPosition;

        private AudioSource chargeAudio;

        private float curAnimTime;

        public FlameZoneAttackState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt)
        {
            baseOffset = Globals.GetRotationVector(Vector2.up);
            leftOffset = new Vector3(0f, 0f, 1f);
            rightOffset = new Vector3(0f, 0f, -1f);

            // Mathf.Lerp clamps difficulty to 0..1 and the int cast truncates. A difficulty of 0.5
            // gives 4 throws, 0.99 still gives 4, and only a full 1 reaches 5. The interval
            // shrinks from 0.5 s toward 0.35 s, for example 0.425 s at 0.5.
            atkCount = (int)Mathf.Lerp(3f, 5f, parent.DifficultyValue);
            atkInterval = Mathf.Lerp(0.5f, 0.35f, parent.DifficultyValue);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            atkStarted = false;
            PlayFireBurst();
            chargeAudio = SoundManager.PlayAudioWithDistance("VacuumExplosionForm", parent.transform.position, null, 24f, .2f, 1f);
        }

        public override void ExecuteAttack()
        {
            // atkStarted keeps the stopwatch from being restarted on later calls. OnEnter resets
            // it, so each entry begins a fresh volley and cuts the charge sound as that volley
            // starts.
            if (!atkStarted)
            {
                atkStarted = true;
                atkStopwatchID = ChaosStopwatch.Begin(0f, true, atkInterval, atkCount, 0);
                StopAudio();
            }

            switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
            {
                case StopwatchState.Running:
                    //Hold the cast but restart the animation a bit because it's short.
                    curAnimTime = parent.anim.GetAnimTime();
                    // Trace: while waiting, the time stays below 0.5, so the clip is pinned at
                    // frame 0. A throw jumps it to 0.5 and it plays through the second half. Once
                    // it reaches 1 it is put back at 0 to wait for the next throw.
                    if (curAnimTime < 0.5f || curAnimTime >= 1f)
                    {
                        parent.anim.Play("Attack", -1, 0f);
                    }
                    break;
                case StopwatchState.Ready:
                    currentPosition = parent.transform.position;

                    //Create the fireball and ready the projectile
                    parent.anim.Play("Attack", -1, .5f);
                    // The direction is random and the distance lies between 1 and attackRadius
                    // from the enemy.
                    CreateThrownFireball(currentPosition, UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(1f, parent.attackRadius));
                    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, .1f, 4f, emitPosition: currentPosition);
                    break;
                case StopwatchState.Done:
                    base.ExecuteAttack();
                    break;
                default:
                    break;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            StopAudio();
        }

        private void CreateThrownFireball(Vector2 givenPosition, Vector2 givenOffset)
        {
            currentFB = Globals.ChaosInst<ThrownFireball>(ThrownFireball.Prefab, null, givenPosition);
            // The landing point comes from a linecast against the wall-and-obstacle layer between
            // the start and the random target.
            currentFB.targetPosition = Globals.GetLinecastVector(givenPosition, givenPosition + givenOffset, ChaosCollisions.layerAllWallAndObst);
            // Targets with positive x get rightOffset (z -1) added to baseOffset. All others,
            // including an x of exactly 0, get leftOffset (z +1).
            currentFB.Initialize(parent.skillCategory, "FlameZoneAttack", 1, baseOffset + (givenOffset.x > 0 ? rightOffset : leftOffset));
            currentFB.spriteStartPosition = parent.atkTrans.localPosition;
            currentFB.atkRadius = 1.5f;
            currentFB.atkDuration = 0.125f;
            currentFB.baseFlightTime = 0.625f;
            currentFB.throwHeight = 5f;
            PlayFireBurst();
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, currentFB.transform.position);
        }

        private void PlayFireBurst()
        {
            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.hurtBoxTransform.position);
        }

        private void StopAudio()
        {
            // Clearing the reference after stopping lets both ExecuteAttack and OnExit call this
            // without touching the same source twice.
            if (chargeAudio != null)
            {
                chargeAudio.Stop();
                chargeAudio = null;
            }
        }
    }

    public class FlameZoneHurtState : ZoneHurtState
    {
        public FlameZoneHurtState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            base.OnEnter();
            // Debris appears half a unit above the enemy's position, the same height the dead
            // state uses.
            PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(2, parent.transform.position + Vector3.up * 0.5f);
        }

        public override void PlayHurtAudio()
        {
            SoundManager.PlayAudioWithDistance("Squeak0", parent.transform.position, null, 24f, -1f, UnityEngine.Random.Range(.5f, .6f));
            SoundManager.PlayAudioWithDistance("MetalHit", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    public class FlameZoneDeadState : ZoneDeadState
    {
        public FlameZoneDeadState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            base.OnEnter();

            // All three death effects share this one point half a unit above the enemy.
            Vector2 spawnPosition = parent.transform.position + Vector3.up * 0.5f;
            PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(12, spawnPosition);
            PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(10, spawnPosition);
            PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, spawnPosition, null, Globals.GetRotationVector(Vector3.up));
        }

        public override void PlayDeadAudio()
        {
            base.PlayDeadAudio();
            SoundManager.PlayAudioWithDistance("MetalBreak", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }
    #endregion
}
