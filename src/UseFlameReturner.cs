/*
 * Fires a timed burst of FlameReturner projectiles. The first ExecuteSkill call starts an interval
 * stopwatch at 1/16 for maxCount shots. Each later call spawns a shot whenever the stopwatch
 * reports Ready, flipping the arc direction each time, until it reports Done and the base
 * execution runs. The ultimate adds two side shots per tick with opposite arcs. Each shot's speed,
 * fly time and bias are interpolated from its index.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFlameReturner : ProjectileAttackState
    {
        public static string staticID = "UseFlameReturner";

        FlameReturner currentFR;
        int shotStopwatchID, maxCount = 6;
        bool shotStarted;
        int shotCounter;

        float varsLerpValue;
        bool arcValue;
        Vector2 spawnPosition, perpendVec;
        Vector3 rotationVec;
        FireBurst fireEmitter;

        public UseFlameReturner(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;

            SetAnimTimes(.15f, .2f, .25f, .5f, .7f, 1f);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // Read when a burst starts and in each shot's lerp: 7 shots when empowered, 6
            // otherwise.
            maxCount = IsEmpowered ? 7 : 6;
        }

        public override string OnEnterAnimStr
        {
            get
            {
                return isUltimate ? parent.PBAoEAnimStr : parent.ForehandAnimStr;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            shotStarted = false;
        }

        public override void ExecuteSkill()
        {
            if (!shotStarted)
            {
                shotStarted = true;
                shotCounter = 0;
                shotStopwatchID = ChaosStopwatch.Begin(0f, true, 1 / 16f, maxCount);
                rotationVec = Globals.GetRotationVector(inputVector);
                fireEmitter = PoolManager.GetPoolItem<FireBurst>();
                CameraController.ShakeCamera(.25f);

                if (isUltimate)
                {
                    perpendVec = Globals.GetPerpendicular(inputVector) * 1.25f;
                }
                else
                {
                    arcValue = true;
                }
            }

            // Once the animation is past 0.45 it is rewound, holding the casting pose while the
            // shots keep firing.
            if (parent.anim.AnimPlayed(.45f))
            {
                if (isUltimate)
                {
                    parent.anim.PlayDirectional(parent.PBAoEAnimStr, normalizedTime: .4f);
                }
                else
                {
                    parent.anim.PlayDirectional(parent.ForehandAnimStr, normalizedTime: .3f);
                }
            }

            switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    spawnPosition = parent.attackOriginTrans.position;

                    if (isUltimate)
                    {
                        CreateFlameReturner(shotCounter, spawnPosition + perpendVec, arcValue);
                        // The side shots sit 1.25 to either side of the origin and curve opposite
                        // ways.
                        CreateFlameReturner(shotCounter, spawnPosition - perpendVec, !arcValue);
                    }

                    CreateFlameReturner(shotCounter, spawnPosition + inputVector, arcValue);

                    // Flipping on each tick makes consecutive centre shots curve to alternate
                    // sides.
                    arcValue = !arcValue;
                    shotCounter++;
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        void CreateFlameReturner(int givenCount, Vector2 givenPosition, bool givenArc)
        {
            currentFR = CreateProjectile(FlameReturner.Prefab, givenPosition) as FlameReturner;
            currentFR.parentTrans = parent.attackOriginTrans;
            currentFR.isEmpowered = IsEmpowered;
            // With maxCount 6, shot 0 gives 0 and shot 5 gives 1. Shot 2 gives 0.4, so speed
            // scales by 1.1 and moveBias is 1.6. Ultimate shots all use 1.
            varsLerpValue = isUltimate ? 1 : Mathf.Clamp01(givenCount / (maxCount - 1f));
            // Multiplies the projectile's existing speed rather than setting it.
            currentFR.moveSpeed *= Mathf.Lerp(1f, 1.25f, varsLerpValue);
            currentFR.flyTime = Mathf.Lerp(.625f, odPauseValue, varsLerpValue);
            currentFR.moveBias = Mathf.Lerp(2f, 1f, varsLerpValue);
            currentFR.positiveArc = givenArc;

            FireProjectile(currentFR, inputVector);

            // The emitter fetched when the burst started is reused for every shot.
            fireEmitter.EmitSingle(3, givenPosition.ToVector3(), localEulerAngles: rotationVec);
        }
    }
}
