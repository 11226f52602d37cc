/*
 * Fires a short burst of charged arrows as a dash skill. Entering the state starts an interval
 * stopwatch. Each FixedUpdate tick that reports Ready spawns one arrow ahead of the attack origin,
 * and Done ends the burst. Arrows alternate sides of the input direction, sit closer to the centre
 * line the later they spawn, and wait longer before flying, each paired with a wind trail.
 * Empowering raises the arrow count from 3 to 5.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public class AirChannelDash : BaseDashState
    {
        public static string staticID = "AirChannelDash";
        private static float hitDelay = 0.02f;

        private int hitStopwatchID;
        private bool hitCompleted;
        private int spawnCount;

        //Skill properties
        private int maxSpawnCount = 3;
        private Vector2 perpendVec;
        private WindArcherChargedArrow curArrow;
        private Vector2 calcPos;
        private float calcDelay;

        public AirChannelDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            isProjectileSkill = true;
            InitChargeSkillSettings(1, 0, skillData, this);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus,givenMod);
            maxSpawnCount = IsEmpowered ? 5 : 3;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            //Return on cooldown
            if (!cooldownReady)
            {
                return;
            }

            //Start spawn interval stopwatch
            hitCompleted = false;
            hitStopwatchID = ChaosStopwatch.Begin(0, true, hitDelay, maxSpawnCount);
            spawnCount = 0;
            // Arrows are pushed out along this perpendicular, so the burst spreads across the dash
            // direction rather than along it.
            perpendVec = Globals.GetPerpendicular(inputVector);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            //Return on completion of attack
            if (hitCompleted)
            {
                return;
            }

            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Ready:
                    ++spawnCount;
                    // The pre-increment makes the first arrow index 1, which the offset and delay
                    // maths in SpawnArrow rely on.
                    SpawnArrow((Vector2)parent.attackOriginTrans.position + inputVector * 1.5f, spawnCount);
                    break;
                case StopwatchState.Done:
                    hitCompleted = true;
                    break;
                case StopwatchState.Running:
                default:
                    break;
            }
        }

        /// <summary>
        /// Even indices go along perpendVec and odd ones the opposite way, and the spread shrinks
        /// as index nears maxSpawnCount. With 3 arrows, index 1 lands 0.4 to 0.6 units out on the
        /// -perpendVec side, index 2 lands 0.2 to 0.3 out on the other side, and index 3 sits at
        /// givenPos itself. The linecast keeps each point short of walls and obstacles.
        /// </summary>
        private void SpawnArrow(Vector2 givenPos, int index)
        {
            //Linecast to safe  position
            calcPos = Globals.GetSafeLinecastVector(givenPos,
                (index % 2 == 0 ? perpendVec : -perpendVec),
                UnityEngine.Random.Range(0.2f, 0.3f) * (maxSpawnCount - index),
                ChaosCollisions.layerAllWallAndObst);

            // Later arrows wait longer: index 1 gets 0.15 and index 3 gets 0.35.
            calcDelay = index * 0.1f + 0.05f;

            //Spawn arrow at position
            curArrow = WindArcherChargedArrow.Create(parent, calcPos, parent.skillCategory,
                skillID, 1, inputVector, 40, 0.3f, 4, calcDelay);
            curArrow.wallCollider.offset = Vector2.zero;
            curArrow.transform.localScale = Globals.ScaleVec0p75;

            SectionedTrailEmitter trailEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail");
            Vector2 startPoint = calcPos - inputVector * 2f;
            Vector2 endPoint = calcPos + inputVector * 2f;
            // The trail outlasts the arrow's delay by 0.25 and spans from 2 units behind to 2
            // units ahead of the arrow along inputVector.
            float emitDuration = calcDelay + 0.25f;
            trailEmitter.Emit(startPoint, endPoint, -1, false, -1, true, emitDuration);
        }
    }
}
