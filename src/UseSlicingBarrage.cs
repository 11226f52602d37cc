/*
 * Runs a dashing melee flurry: the player advances along the input while a stopwatch fires a
 * series of slashes fanned across three directions, and the last tick launches a wind slash
 * projectile. ExecuteSkill sets up the slash count and the directions on its first call. On each
 * stopwatch tick it creates either a SlicingBarrage effect or, in the ultimate,
 * WindSlashProjectiles. Each tick also reapplies speedMod with a per-hit speed, and OnExit removes
 * that modifier.
 */
using UnityEngine;

public partial class Player
{
    public class UseSlicingBarrage : SkillState
    {
        /// <summary>
        /// The initial value of atkMaxCount is replaced on every cast in ExecuteSkill.
        /// </summary>
        int atkStopwatchID,
            atkCounter,
            atkMaxCount = 7,
            atkLevel;
        bool atkStarted,
            wasEmpowered,
            isFinalAtk;
        float atkInterval = 0.0625f;
        Vector2 perpendVec;
        /// <summary>
        /// Fan of three slash directions: the input tilted one way, the straight input, and the
        /// input tilted the other way.
        /// </summary>
        Vector2[] atkVecArr = new Vector2[3];
        Vector3 negScale = new Vector3(-1f, 1f, 1f);
        SlicingBarrage currentSB;
        WindSlashProjectile currentWS;
        NumVarStatMod speedMod;
        static string medAnimStr = "MedSlashAdvancing",
            lrgAnimStr = "LargeSlashAdvancing";
        static string audioID = "WindArrowEnd";
        public static string staticID = nameof(UseSlicingBarrage);

        public UseSlicingBarrage(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isMovementSkill = true;
            isMeleeSkill = true;
            SetAnimTimes(0.2f, 0.2f, 0.35f, 0.6f, 0.8f, 1f);
            // One modifier object is reused; its modValue is rewritten on each hit and reapplied
            // through Modify.
            speedMod = new NumVarStatMod(staticID, 8f, 5, VarStatModType.OverrideWithMods);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            atkStarted = false;
            // Empowerment is captured at entry so the slash animation chosen later does not change
            // if the status changes mid-skill.
            wasEmpowered = IsEmpowered;
            parent.movement.EndMovement();
        }

        public override void ExecuteSkill()
        {
            if (!atkStarted)
            {
                atkStarted = true;
                atkCounter = 0;
                // Slash count: 13 for the ultimate, 10 when empowered, 7 otherwise.
                atkMaxCount = isUltimate ? 13 : (IsEmpowered ? 10 : 7);
                atkStopwatchID = ChaosStopwatch.Begin(0f, true, atkInterval, atkMaxCount);
                // perpendVec is scaled by 0.6 before it is added to and subtracted from the input.
                // The two side directions are renormalized, so they are tilted off the input but
                // keep unit length.
                perpendVec = Globals.GetPerpendicular(inputVector, true) * 0.6f;
                atkVecArr[0] = (inputVector + perpendVec).normalized;
                atkVecArr[1] = inputVector;
                atkVecArr[2] = (inputVector - perpendVec).normalized;
                parent.movement.moveVector = inputVector;
            }
            switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    atkCounter++;
                    // The counter runs from 1 to atkMaxCount, so the final tick is the one where
                    // it reaches the maximum.
                    isFinalAtk = atkCounter >= atkMaxCount;
                    if (isFinalAtk)
                    {
                        CameraController.ShakeCamera(0.25f);
                        parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animExecTime);
                        if (isUltimate)
                        {
                            speedMod.modValue = 30f;
                            // The ultimate finisher fires two slashes; the bool tells
                            // CreateWindSlash which side of the input to shift each one to.
                            CreateWindSlash(inputVector, true);
                            CreateWindSlash(inputVector, false);
                        }
                        else
                        {
                            speedMod.modValue = 14f;
                            CreateWindSlash(inputVector, false);
                        }
                    }
                    else
                    {
                        // The first slash does not play the next-hand animation.
                        if (atkCounter > 1)
                            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        if (isUltimate)
                        {
                            speedMod.modValue = 4f;
                            // atkCounter % 3 cycles through the fan: counter 1 uses the straight
                            // direction, 2 the minus-perpendicular side and 3 the plus side (index
                            // 0), and the cycle then repeats.
                            CreateWindSlash(atkVecArr[atkCounter % 3]);
                        }
                        else
                        {
                            speedMod.modValue = 8f;
                            CreateSlicingBarrage(parent.attackOriginTrans.position, atkVecArr[atkCounter % 3]);
                        }
                    }
                    // The modifier is applied with its new value and movement restarts along
                    // moveVector. The value is 8 for regular hits, 4 for ultimate hits and 14 or
                    // 30 on the finisher.
                    parent.movement.moveSpeedStat.Modify(speedMod, true);
                    parent.movement.MoveToMoveVector(0f);
                    break;
                case StopwatchState.Done:
                    // The skill reports execution only after every tick has fired.
                    base.ExecuteSkill();
                    break;
            }
        }

        void CreateSlicingBarrage(Vector2 givenPosition, Vector2 givenVector)
        {
            currentSB = this.ChaosInst<SlicingBarrage>(
                SlicingBarrage.Prefab,
                givenPosition + (givenVector * 0.25f),
                Globals.GetRotationQuaternion(givenVector)
            );
            // Knockback always follows the input, whichever fan direction the slash uses.
            currentSB.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentSB.attack.knockbackOverwriteVector = inputVector;
            // Mirroring by fan slot: the straight slash (remainder 1) flips only when the player
            // faces left, remainder 2 always flips, and remainder 0 keeps its scale.
            switch (atkCounter % 3)
            {
                case 1:
                    if (!parent.isFacingRight)
                        currentSB.transform.localScale = negScale;
                    break;
                case 2:
                    currentSB.transform.localScale = negScale;
                    break;
            }
            currentSB.anim.speed = odPauseValue;
            currentSB.anim.Play(wasEmpowered || isFinalAtk ? lrgAnimStr : medAnimStr, -1, 0f);
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(
                4,
                Globals.GetRotationVector(givenVector).z,
                4,
                -1,
                0.3f,
                givenPosition
            );
        }

        void CreateWindSlash(Vector2 givenVector, bool posOffset = false)
        {
            currentWS = Projectile.CreateProjectile(parent, WindSlashProjectile.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(givenVector), null) as WindSlashProjectile;
            currentWS.moveVector = givenVector;
            // Level 2 is the default, used by the non-ultimate finisher; the ultimate uses 3 per
            // hit and 4 on its finisher.
            atkLevel = 2;
            if (isUltimate)
            {
                if (isFinalAtk)
                {
                    currentWS.lifeTime = 0.5f;
                    currentWS.moveSpeed = 50f;
                    currentWS.flyTime = 0.2f;
                    atkLevel = 4;
                    currentWS.isPointedAtMoveVector = true;
                    // The first finisher call keeps perpendVec and the second negates it. The pair
                    // therefore spawns 0.45 × perpendVec to either side, each angled toward its
                    // own side. This overwrites the shared field.
                    perpendVec = posOffset ? perpendVec : -perpendVec;
                    currentWS.transform.position += (Vector3)perpendVec * 0.45f;
                    currentWS.transform.localEulerAngles = Globals.GetRotationVector((inputVector + (perpendVec * 0.7f)).normalized);
                }
                else
                {
                    currentWS.lifeTime = 0.5f;
                    currentWS.moveSpeed = 30f;
                    currentWS.flyTime = 0.24f;
                    atkLevel = 3;
                }
            }
            currentWS.attackBox.SetAttackInfo(parent.skillCategory, skillID, atkLevel, isUltimate);
            currentWS.attackBox.knockbackOverwriteVector = inputVector;
            currentWS.alwaysWinCollision = true;
            SoundManager.PlayAudioWithDistance(audioID, parent.transform.position, null, 24, -1, Random.Range(odPauseValue, 0.85f));
        }

        public override void OnExit()
        {
            // speedMod is removed on exit so the speed override does not outlive the skill.
            parent.movement.moveSpeedStat.Modify(speedMod, false);
            base.OnExit();
        }
    }
}
