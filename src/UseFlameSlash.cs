/*
 * Casts fire slash projectiles. A normal use fires in a single ExecuteSkill call: one slash, or
 * two side by side when empowered. The ultimate instead runs an interval stopwatch at 0.1 over six
 * ticks. Its first tick fires a parallel pair, and each later tick fires a fan that widens with
 * the tick count and replays the hand animation, until Done runs the base execution. flyTime is
 * set from the empowered state and applied to every slash.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFlameSlash : ProjectileAttackState
    {
        public static string staticID = "UseFlameSlash";

        FlameSlash currentFS;
        Vector2 spawnPosition, spawnOffset, perpendVec;
        int ultStopwatchID, ultCounter;
        bool ultStarted;
        float flyTime = 0.35f;

        public UseFlameSlash(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;

            SetAnimTimes(.25f, .2f, .3f, .6f, odPauseValue, 1f);

            InitChargeSkillSettings(2, 0.125f, skillData, this);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Empowered slashes fly for 0.45 instead of 0.35.
            flyTime = IsEmpowered ? .45f : .35f;
        }

        public override string OnEnterAnimStr
        {
            get
            {
                return IsEmpowered ? parent.PBAoEAnimStr : parent.NextHandAnimStr;
            }
        }

        public override void OnEnter()
        {
            if (isUltimate)
            {
                SetSkillLevel(2);
                // The skill level and charge count are set before base.OnEnter runs.
                cooldownRef.chargeCount = 0;
                ultStarted = false;
            }
            else
            {
                SetSkillLevel(1);
            }

            base.OnEnter();

            // Computed after base.OnEnter, so it uses the aim as it stands after entry. Every
            // spawn point is offset half the aim forward.
            spawnOffset = inputVector * 0.5f;
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, .1f, 6);
                    ultCounter = 0;
                }

                switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        spawnPosition = parent.attackOriginTrans.position + (Vector3)(spawnOffset);

                        if (ultCounter == 0)
                        {
                            perpendVec = Globals.GetPerpendicular(inputVector) * .5f;

                            // The pair sits 0.5 either side of the aim line, with one slash
                            // mirrored.
                            CreateFlameSlash(spawnPosition + perpendVec, inputVector, true);
                            CreateFlameSlash(spawnPosition - perpendVec, inputVector);
                        }
                        else
                        {
                            // Tick n fires 2n+1 slashes, indices -n to n, through
                            // GetRotatedCircleVector with 24. Tick 1 fires 3 and tick 2 fires 5.
                            for (int i = -ultCounter; i <= ultCounter; i++)
                            {
                                CreateFlameSlash(spawnPosition, Globals.GetRotatedCircleVector(24, i, inputVector));
                            }
                        }

                        ultCounter++;
                        parent.anim.PlayDirectional(parent.NextHandAnimStr, normalizedTime: animExecTime);
                        break;
                    case StopwatchState.Done:
                        base.ExecuteSkill();
                        parent.anim.PlayDirectional(parent.PBAoEAnimStr, normalizedTime: animExecTime);
                        break;
                }
            }
            else
            {
                base.ExecuteSkill();
                spawnPosition = parent.attackOriginTrans.position + (Vector3)(spawnOffset);

                if (IsEmpowered)
                {
                    perpendVec = Globals.GetPerpendicular(inputVector) * .5f;

                    CreateFlameSlash(spawnPosition + perpendVec, inputVector, true);
                    CreateFlameSlash(spawnPosition - perpendVec, inputVector);
                }
                else
                {
                    // Mirrored when the forehand animation has not been played, so the slash
                    // matches the hand in use.
                    CreateFlameSlash(spawnPosition, inputVector, !parent.forehandAnimPlayed);
                }
            }
        }

        void CreateFlameSlash(Vector2 givenPosition, Vector2 givenVector, bool flipX = false)
        {
            CameraController.ShakeCamera(.40f);
            // The sprite rotation always follows the main aim, while the travel direction is
            // givenVector, which differs for fan slashes.
            currentFS = CreateProjectile(FlameSlash.Prefab, givenPosition, Globals.GetRotationQuaternion(inputVector)) as FlameSlash;
            currentFS.flyTime = flyTime;

            if (flipX)
            {
                // A negative X scale mirrors the slash.
                currentFS.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            FireProjectile(currentFS, givenVector);
        }
    }
}
