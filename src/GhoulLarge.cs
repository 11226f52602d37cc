/*
 * Defines a large ghoul enemy. Its state machine has idle, return, chase, death, fall and frozen
 * states, plus one custom attack. The attack runs a short combo. OnEnter picks the first strike
 * from the difficulty, and WindupUpdate moves the animation into the strike pose. ExecuteSkill
 * then repeats lunge, hit and pause until the strike counter reaches its maximum, and only then
 * hands completion to the base skill. Each hit spawns a short-lived circular attack with floor
 * effects.
 */
using UnityEngine;

public class GhoulLarge : Enemy 
{
    public override void InitFSM()
    {
        fsm = new FSM();
        // Idle is the default name and also the state entered at the end of this method.
        fsm.defaultStateName = "Idle";

        // Declare skillIDs
        attackSkillID = "NeutralGhoulLargeAttack";

        // Init FSM
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new GhoulLargeFrozenState("Frozen", fsm, this));

        fsm.AddState(new GhoulLargeAttackState("Attack", fsm, this));

        fsm.ChangeState(fsm.defaultStateName);
    }

    #region STATES
    public class GhoulLargeFrozenState : EnemyFrozenState
    {
        public GhoulLargeFrozenState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // While frozen, the ghoul shows the Idle clip once the base frozen setup has run.
            parent.anim.Play("Idle");
        }
    }

    #region ATTACK STATE
    public class GhoulLargeAttackState : SkillState
    {
        public GhoulLarge parent;
        /// <summary>
        /// Picks the AttackRight clip and strike for the current step; the combo ends once it
        /// reaches attackCountMax.
        /// </summary>
        private int attackCounter;
        private int attackCountMax = 3;

        private bool attackStarted;
        private bool attackCompleted;
        private int delayStopwatchID;

        private Vector2 currentPosition;

        public GhoulLargeAttackState(string newName, FSM newFSM, GhoulLarge newEnt) :
            base(newName, newFSM, newEnt, 0, 0, 0f, 2.5f, 0f, false)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            playPowerUpAudio = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            // Stores the target direction so the lunge in ExecuteSkill moves along it.
            parent.movement.moveVector = targetVector;

            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // First attack depends on difficulty
            attackCounter = (int)Mathf.Lerp(2f, 0f, currentDiffValue);
            attackStarted = false;

            exitTime = Mathf.Lerp(1.50f, 1.00f, currentDiffValue);

            // Lerp clamps the difficulty to 0..1 and the int cast truncates. Difficulty 0 gives
            // counter 2, so one strike; 0.3 gives 1.4, which becomes 1, so two strikes; only 1
            // gives 0, so three strikes. Counter 1, for example, plays "AttackRight1Windup".
            parent.anim.Play("AttackRight" + attackCounter + "Windup");
            SoundManager.PlayAudioWithDistance("GhoulGrowl", parent.transform.position);
        }

        public override void WindupUpdate()
        {
            // Run some animation frames
            if (parent.anim.GetAnimTime() > 0.55f)
            {
                // Past 55% of the windup clip, switches to the strike clip at the same 0.55 point
                // so the pose carries over.
                parent.anim.Play("AttackRight" + attackCounter, -1, 0.55f);
            }
        }

        public override void ExecuteSkill()
        {
            // Each strike has three phases: start with an optional lunge, hit at 70% of the clip,
            // then a delay before the next strike or the end.
            if (!attackStarted)
            {
                attackStarted = true;
                attackCompleted = false;
                parent.anim.Play("AttackRight" + attackCounter, -1, 0.55f);
                // The ghoul lunges along moveVector only when no wall lies within
                // maxActivationRadius in the target direction.
                currentPosition = parent.transform.position;

                // Lunge if maxDistance not hit
                if (Globals.IsLineClear(
                    currentPosition,
                    currentPosition + targetVector * maxActivationRadius,
                    ChaosCollisions.layerAllWall))
                {
                    parent.movement.MoveToMoveVector(32);
                }
            }
            else
            {
                // Hit the enemy and create attack
                if (!attackCompleted)
                {
                    if (parent.anim.AnimPlayed(0.70f))
                    {
                        attackCompleted = true;
                        parent.movement.EndMovement();
                        // The hit circle is centred half a unit ahead along targetVector from
                        // where the lunge stopped.
                        currentPosition = parent.transform.position + (Vector3)targetVector * 0.5f;
                        CreateAttack(currentPosition);

                        // The pause between strikes is 62.5% of the windup time.
                        delayStopwatchID = ChaosStopwatch.Begin(windupTime * 0.625f);

                        switch(attackCounter)
                        {
                            // Since attackCountMax is 3, counter 2 is always the final strike, so
                            // only the last hit plays RockExplode.
                            case 2:
                                SoundManager.PlayAudioWithDistance("RockExplode", currentPosition);
                                break;
                            default:
                                SoundManager.PlayAudioWithDistance("RockFormShort", currentPosition); 
                                break;
                        }

                        // The increment comes after CreateAttack, so the strike level was taken
                        // from the old counter.
                        attackCounter++;
                        if (attackCounter >= attackCountMax)
                        {
                            DeactivatePowerUpEffect();
                        }
                    }
                }
                else
                {
                    if (parent.anim.AnimPlayed(0.90f))
                    {
                        // The counter is already incremented here, so this replays the next
                        // strike's clip from 0.33 while the delay runs.
                        parent.anim.Play("AttackRight" + attackCounter, -1, 0.33f);
                    }

                    if (ChaosStopwatch.Check(delayStopwatchID))
                    {
                        // Clearing attackStarted makes the next call begin a new strike with a
                        // fresh lunge check.
                        if (attackCounter < attackCountMax)
                        {
                            attackStarted = false;
                        }
                        else
                        {
                            // Only after the final strike's delay does the base skill complete.
                            base.ExecuteSkill();
                        }
                    }
                }
            }

        }

        private void CreateAttack(Vector2 givenPosition)
        {
            var attackScript = ChaosInst<Attack>(Attack.CirclePrefab, givenPosition);
            // The third argument is the counter plus one, so a combo starting at 0 passes 1, 2,
            // then 3.
            attackScript.SetAttackInfo(parent.skillCategory, parent.attackSkillID, attackCounter + 1);
            attackScript.knockbackOverwriteVector = targetVector;

            attackScript.GetComponent<CircleCollider2D>().radius = 1.75f;

            // Destroyed after 0.1 s, so the circle can hit only during that brief window.
            Destroy(attackScript.gameObject, 0.1f);

            // Effects
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, givenPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 1.00f, -1f, -1f, givenPosition);
        }
    }
    #endregion
    #endregion
}
