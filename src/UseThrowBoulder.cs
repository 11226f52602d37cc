/*
 * Summons a boulder behind the player, lifts it, then throws it along the input direction. OnEnter
 * places the boulder and starts riseStopwatch. FixedUpdate moves the boulder from spawnPosition to
 * one unit above it over that time. Update then runs the short delayStopwatch, throws the boulder
 * and exits the state on the following frame. OnExit resets a boulder that was never thrown.
 */
using UnityEngine;

public partial class Player
{
    public class UseThrowBoulder : ProjectileAttackState
    {
        Boulder currentTB;
        Vector2 spawnPosition, throwPosition;
        ChaosQuickStopwatch riseStopwatch = new ChaosQuickStopwatch(0.125f),
            delayStopwatch = new ChaosQuickStopwatch(0.03125f);
        bool boulderThrown, boulderSummoned;
        public static string staticID = nameof(UseThrowBoulder);

        public UseThrowBoulder(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            // The skill counts as executed at entry; the throw itself happens later in Update.
            base.ExecuteSkill();
            inputVector = GetInputVector();
            parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
            // spawnPosition is a point up to 1 unit behind the player, opposite the facing
            // direction, found by a linecast against upper walls and obstacles.
            spawnPosition = Globals.GetFailSafeLinecastVector(parent.transform.position, -GetFacingDirectionVector(parent.facingDirection), 1f, ChaosCollisions.layerUpperWallAndObst);
            throwPosition = spawnPosition + Vector2.up;
            SummonBoulder(spawnPosition);
            // boulderSummoned marks the end of the rise, not the summon itself, which has already
            // happened above.
            boulderSummoned = boulderThrown = false;
            riseStopwatch.IsRunning = true;
        }

        public override void Update()
        {
            if (!boulderThrown && currentTB != null)
                currentTB.RefreshFlightTime(false);
            // Phase order, one step per frame: while rising, the wind-up pose is held. When the
            // rise ends, the delay starts; when the delay ends, the boulder is thrown. The frame
            // after the throw leaves the state.
            if (riseStopwatch.IsRunning)
                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
            else if (!boulderSummoned)
            {
                boulderSummoned = true;
                delayStopwatch.IsRunning = true;
            }
            else if (!boulderThrown)
            {
                if (!delayStopwatch.IsRunning)
                {
                    parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
                    boulderThrown = true;
                    ThrowBoulder();
                }
            }
            else
                ExitToSkillOrRunOrIdle();
        }

        public override void FixedUpdate()
        {
            // The boulder is moved only during the rise; at TimePercentage 0.5 it sits half a unit
            // above spawnPosition.
            if (boulderSummoned || currentTB == null)
                return;
            currentTB.rigidbody2D.MovePosition(Vector2.Lerp(spawnPosition, throwPosition, riseStopwatch.TimePercentage));
        }

        public override void OnExit()
        {
            base.OnExit();
            // A boulder left unthrown, for example when the state exits during the wind-up, is
            // reset rather than left in place.
            if (!boulderThrown && currentTB != null)
            {
                currentTB.ResetProjectile();
                currentTB = null;
            }
        }

        void SummonBoulder(Vector2 givenPosition)
        {
            SetSkillLevel(1);
            currentTB = CreateProjectile(Boulder.Prefab, givenPosition) as Boulder;
            // The boulder is summoned at level 1 with walls ignored and disableOnHit off, so
            // contact during the rise does not remove it. Knockback points away from the facing
            // direction.
            currentTB.attackBox.damageOverride = -1;
            currentTB.projectileCollisionModifier = 1f;
            currentTB.UpdateCalculatedDamage(false);
            currentTB.goThroughWalls = true;
            currentTB.disableOnHit = false;
            currentTB.attackBox.knockbackOverwriteVector = -GetFacingDirectionVector(parent.facingDirection);
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, givenPosition);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(10, givenPosition);
            parent.dustEmitter.EmitCircle(40, 0.125f, -1, -1, givenPosition);
            SoundManager.PlayWithDistAndSPR("SummonRock", givenPosition);
            CameraController.ShakeCamera(1f);
        }

        public void ThrowBoulder()
        {
            if (currentTB == null)
                return;
            // Throwing raises the level to 2 and restores wall collision and disable-on-hit.
            SetSkillLevel(2);
            currentTB.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
            currentTB.attackBox.damageOverride = -1;
            FireProjectile(currentTB, inputVector, true, 36, 0.5f, "ThrowBoulder", true);
            currentTB.rotation = true;
            currentTB.goThroughWalls = false;
            currentTB.disableOnHit = true;
            currentTB.SetEmpowered(IsEmpowered);
            PoolManager.GetPoolItem<DashAirBurst>().Burst(currentTB.transform.position + (Vector3)inputVector * 2f, inputVector, false);
            PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 3, parent.attackOriginTrans.position, null, Globals.GetRotationVector(inputVector));
        }
    }
}
