/*
 * A basic melee combo step that, after a one-time setup in ExecuteAttack, emits a short timed
 * burst of air-streak hitboxes from FixedUpdate. A stopwatch ticks every 0.03 s for maxAtkCount
 * ticks. Each tick spawns a streak on one side and, unless useBaseMAS is set, a mirrored one on
 * the other; each pair spawns further out. InitStreakVars fixes the directions, spacing, scale,
 * skill level and tick count before the stopwatch starts. attackExecuted only turns true once
 * every tick has fired. Charged casts push the player along the input and turn off enemy floor
 * collisions, and OnExit turns them back on.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public class UseAirStreakBasic : NegMeleeState
    {
        public static string staticID = "UseAirStreakBasic";

        /// <summary>
        /// Weight of the perpendicular component added to the input vector; it sets how far the two
        /// streak directions splay apart.
        /// </summary>
        static float atkAngleWeight = 0.7f;

        int atkStopwatchID;

        /// <summary>
        /// Incremented before each spawn, so the first streak already uses one spread step.
        /// </summary>
        int atkCounter;

        /// <summary>
        /// Reassigned in InitStreakVars: 3 normally, 5 for a charged non-base cast. It must be set
        /// before the stopwatch begins, because the tick count is read from it.
        /// </summary>
        int maxAtkCount = 3;

        /// <summary>
        /// Distance along the spawn direction is baseOffsetValue + atkCounter * atkSpreadValue.
        /// Example with base values on tick 1: 0.5 + 0.25 = 0.75, plus 0.25 along the input vector.
        /// </summary>
        float baseOffsetValue = 0.5f;
        float atkSpreadValue = 0.25f;

        /// <summary>
        /// atkStarted gates the one-time setup in ExecuteAttack; atkCompleted stops FixedUpdate and
        /// is mirrored into attackExecuted.
        /// </summary>
        bool atkStarted, atkCompleted;
        /// <summary>
        /// Chooses which side the perpendicular offset goes to, so the streak arc follows the swing
        /// hand.
        /// </summary>
        bool positiveArc;

        Vector2 currentPosition;

        Vector2 perpendVec;

        Vector2 leftSpawn, rightSpawn,
                leftAtkVec, rightAtkVec;

        Vector3 spawnScale = Vector3.one;
        /// <summary>
        /// Scale given to each streak when empowered, replacing Vector3.one.
        /// </summary>
        Vector3 empScale = new Vector3(2f, 1.25f, 1f);

        Quaternion leftQuat, rightQuat;

        /// <summary>
        /// Skill level handed to SetSkillLevel: 1 for base, 2 normal, 3 empowered, plus 2 when
        /// charged.
        /// </summary>
        int calcLevel;

        /// <summary>
        /// Read once per attack from the inventory; it decides whether each streak's negate script
        /// is turned on.
        /// </summary>
        bool useNegate;

        public override string OnHoldAnimStr { get { return parent.PBAoEAnimStr; } }

        public UseAirStreakBasic(
            FSM parentFSM,
            Player parentEntity)
            : base(
                staticID,
                parentFSM,
                parentEntity)
        {
            isBasic = true;

            isMeleeSkill = true;
            isMovementSkill = true;

            attackPrefab = ChaosBundle.Get(
                "Assets/Prefabs/PlayerSkills/AirStreakBasic.prefab");

            setParent = false;
            destroyAttackObjectOnExit = false;

            maxComboCount = 3;

            animStartTime = 0.15f;
            animExecTime = 0.2f;

            baseCancelThreshold = 0.4f;
            finalCancelThreshold = 0.6f;

            baseRunThreshold = 0.7f;
            finalRunThreshold = 0.7f;

            baseExitThreshold = 1f;
            finalExitThreshold = 1f;

            // Normal combo steps override move speed with 8, and the final step with 16; charged
            // casts use chargeAtkMoveSpeed (24) per tick instead.
            attackMoveSpeedMod = new NumVarStatMod(
               atkMoveModStr,
                8f,
                10,
                VarStatModType.OverrideWithMods);

            finalAttackMoveSpeedMod = new NumVarStatMod(
               atkMoveModStr,
                16f,
                10,
                VarStatModType.OverrideWithMods);

            chargeAtkMoveSpeed = 24f;

            autoHoldStat.BaseValue = true;

            // A hold of 0.25 s is needed before the attack counts as charged.
            chargeTimeStat.SetInitialBaseValue(0.25f);
        }

        #region StateMethods
        public override void OnEnter()
        {
            base.OnEnter();

            // Set Base Vars
            atkStarted = false;
            atkCompleted = false;

            // Reset
            atkCounter = 0;
        }

        public override void ExecuteAttack()
        {
            // Runs only on the first call of each attack; later calls only refresh attackExecuted.
            if (!atkStarted)
            {
                HandleComboCount(comboCounter);
                HandleSelfTransition(comboCounter);

                AnnounceSkillExecuteEvent();

                // The castbar and movement handling is skipped when useBaseMAS is set.
                if (!useBaseMAS)
                {
                    parent.hud.castBar.EndCast();
                    if (isCharged)
                    {
                        // A charged cast aims movement along the input, so that each later tick's
                        // MoveToMoveVector drives the player that way.
                        movementVector = inputVector;
                        parent.movement.moveVector = movementVector;

                        PlayAudio("WindBlastDeep", useSPR: false);
                    }
                    else
                    {
                        // An uncharged cast stops the player in place by moving at speed zero.
                        parent.movement.MoveToMoveVector(0f);
                    }
                }
                
                PlayAudio("WindBlastSharp");

                // Must come before the stopwatch Begin below, since it sets maxAtkCount, which
                // becomes the stopwatch's tick count.
                InitStreakVars();

                // Initial Atk ID
                atkStopwatchID = ChaosStopwatch.Begin(
                    0f, true, 0.03f, maxAtkCount);

                atkStarted = true;

                CameraController.ShakeCamera(0.1f);

                useNegate = parent.inventory.ContainsItem(
                    MeleeBasicNegatesProjectiles.staticID);
            }

            // Holds the base state's executed flag false until the stopwatch reports Done.
            attackExecuted = atkCompleted;
        }

        public override void FixedUpdate()
        {
            if (!atkStarted ||
                atkCompleted)
            {
                return;
            }

            switch (ChaosStopwatch.CheckInterval(
                atkStopwatchID, true))
            {
                case StopwatchState.Ready:
                    // With 3 ticks, atkCounter runs 1, 2, 3, and the distances with base values
                    // run 0.75, 1.0, 1.25.
                    ++atkCounter;
                    CreateAirStreak(leftSpawn, leftAtkVec, leftQuat);

                    if (!useBaseMAS)
                    {
                        CreateAirStreak(rightSpawn, rightAtkVec, rightQuat);
                        
                        // A charged cast re-applies the 24 move speed every tick, so the player
                        // dashes along with the streaks.
                        if (isCharged)
                        {
                            parent.movement.MoveToMoveVector(
                                chargeAtkMoveSpeed);
                        }
                    }

                    break;
                // Done comes after the last interval. A charged cast then plays the hold animation
                // at cancelThreshold and both blast sounds.
                case StopwatchState.Done:
                    atkCompleted = true;
                    if (isCharged)
                    {
                        parent.anim.PlayDirectional(
                            OnHoldAnimStr, -1, cancelThreshold);
                        PlayAudio("WindBlastSharp");
                        PlayAudio("WindBlastDeep", useSPR: false);
                    }
                    break;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            // Always runs, which undoes the collision toggle a charged cast made in
            // InitStreakVars.
            parent.ToggleEnemyFloorCollisions(true);
        }
        #endregion

        #region CreateAttacks
        void InitStreakVars()
        {
            // Facing right gives the opposite of forehandAnimPlayed; facing left gives it
            // directly. So mirrored facing with the same hand arcs the same way on screen.
            positiveArc = parent.isFacingRight ?
                !parent.forehandAnimPlayed :
                parent.forehandAnimPlayed;
            
            // Shared atk vars
            perpendVec = Globals.GetPerpendicular(
                inputVector, true) * (positiveArc ? atkAngleWeight : -atkAngleWeight);

            // If the perpendicular were (0,1) with input (1,0): perpendVec is (0,0.7), leftSpawn
            // is (1,0.7) normalised ≈ (0.819,0.573), and rightSpawn ≈ (0.819,-0.573).
            leftSpawn = (inputVector + perpendVec).normalized;
            rightSpawn = (inputVector - perpendVec).normalized;

            // Each streak fires toward the opposite spawn direction, so the pair sweeps across the
            // input line.
            leftAtkVec = rightSpawn; rightAtkVec = leftSpawn;

            leftQuat = Globals.GetRotationQuaternion(leftAtkVec);
            rightQuat = Globals.GetRotationQuaternion(rightAtkVec);
            
            
            // Every value is set on each cast, so settings from an earlier empowered or charged
            // cast do not carry over.
            if (useBaseMAS)
            {
                baseOffsetValue = 0.5f;
                atkSpreadValue = 0.25f;

                spawnScale = Vector3.one;

                calcLevel = 1;
                
                maxAtkCount = 3;
            }
            else
            {
                maxAtkCount = 3;

                if (IsEmpowered)
                {
                    // The empowered offset borrows odPauseValue; the spread widens to 0.35 and
                    // streaks use empScale.
                    baseOffsetValue = odPauseValue;
                    atkSpreadValue = 0.35f;

                    spawnScale = empScale;

                    calcLevel = 3;
                }
                else
                {
                    baseOffsetValue = 1f;
                    atkSpreadValue = 0.25f;

                    spawnScale = Vector3.one;

                    calcLevel = 2;
                }
                
                // Charge
                if (isCharged)
                {
                    parent.ToggleEnemyFloorCollisions(false);

                    // Charging lifts the level from 2 to 4, or from 3 to 5, and stretches the
                    // burst to 5 ticks.
                    calcLevel += 2;
                    maxAtkCount = 5;
                }
            }

            SetSkillLevel(calcLevel);
        }

        // Handles attack gen, setting position, updating atk data, and setting hitbox values
        void CreateAirStreak(
            Vector2 givenSpawnVec,
            Vector2 givenAtkVec,
            Quaternion givenQuat)
        {
            // Spawns relative to the attack origin at the time of each tick, so streaks follow a
            // moving player.
            currentPosition = (Vector2)parent.attackOriginTrans.position +
                        givenSpawnVec * (baseOffsetValue + (atkCounter * atkSpreadValue)) +
                        inputVector * (atkCounter * atkSpreadValue);

            currentAttackObject = this.ChaosInst<MeleeAttackObject>(
                attackPrefab,
                currentPosition,
                givenQuat);

            SetAttackInfo(currentAttackObject.attack);
            // Knockback points along the input vector, not along the streak's own angled
            // direction.
            currentAttackObject.attack.knockbackOverwriteVector = inputVector;

            currentAttackObject.transform.localScale = spawnScale;
            
            // Only turned on when the item is held and the prefab carries a negate script;
            // otherwise the script keeps its prefab state.
            if (useNegate && currentAttackObject.negateScript != null)
            {
                currentAttackObject.negateScript.enabled = useNegate;
            }
        }

        /// <summary>
        /// With useSPR the sound plays through PlayWithDistAndSPR with 1.1 as its last argument;
        /// otherwise it plays with distance only.
        /// </summary>
        void PlayAudio(string givenStr, bool useSPR = true)
        {
            if (useSPR)
            {
                SoundManager.PlayWithDistAndSPR(
                    givenStr,
                    parent.transform.position,
                    1.1f);
            }
            else
            {
                SoundManager.PlayAudioWithDistance(
                    givenStr,
                    parent.transform.position);
            }
        }
        #endregion
    }
}
