/*
 * A dash-kick skill state: after a short wind-up the player dashes along the input direction
 * carrying a circle attack, with a tornado that follows it, and afterwards changes to the slide
 * state. OnEnter adds dash speed and duration mods and disables fall and enemy floor collisions;
 * Update spawns the tornado on its first frame and starts the dash once kickStopwatch stops;
 * FixedUpdate advances the dash and drags the attack along. The first accepted hit ends the dash
 * early, pushes the player forward and gives the target to the tornado. OnExit reverts the toggles
 * and mods and removes the attack.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

///"Leaf Stir - Kick"
public partial class Player : Entity
{
    public class UseTornadoKick : SkillState
    {
        /// <summary>
        /// Added in OnEnter and removed in OnExit; dashDurationMod's modValue also seeds dashTimer.
        /// </summary>
        private NumVarStatMod dashSpeedMod, dashDurationMod;
        private bool finishedDashing;
        /// <summary>
        /// Knockback multiplier read from the attack when it is created; FixedUpdate lerps from it
        /// up to 20 over dashStopwatch.
        /// </summary>
        private float dashForceStart;
        private TornadoKickBase currentTK;
        private Attack currentAtk;
        private CircleCollider2D currentAtkCol;
        private Vector2 attackVector, currentPosition;
        /// <summary>
        /// tornadoCreated guards a single spawn; targetHit records the first accepted hit and keeps
        /// the tornado running at exit.
        /// </summary>
        private bool kickStarted, tornadoCreated, targetHit;
        private string animStr;
        /// <summary>
        /// Seconds: dash timer driving the knockback lerp (0.125), wind-up before the dash (0.15),
        /// and the post-hit animation loop before sliding (0.1).
        /// </summary>
        private ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(0.125f);
        private ChaosQuickStopwatch kickStopwatch = new ChaosQuickStopwatch(0.15f);
        private ChaosQuickStopwatch postStopwatch = new ChaosQuickStopwatch(0.1f);

        public static string staticID = "UseTornadoKick";
        public UseTornadoKick(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMovementSkill = true;
            isMeleeSkill = true;
            SetAnimTimes(0.2f, 0.2f, 0.5f, 0.8f, 0.9f);
            dashSpeedMod = new NumVarStatMod(skillID, 0.25f, 10);
            dashDurationMod = new NumVarStatMod(skillID, 0.125f, 10, VarStatModType.OverrideWithMods);
        }

        /// <summary>
        /// Point ahead of the attack origin by inputVector scaled by 1.75; the dash attack is
        /// spawned and kept here.
        /// </summary>
        private Vector2 AttackPosition
        {
            get {return attackVector + (Vector2)parent.attackOriginTrans.position;}
        }

        public override void OnEnter()
        {
            //Initializes attack as backup.
            BaseOnEnter();
            base.ExecuteSkill();
            
            inputVector = GetInputVector(true, true, true);
            attackVector = inputVector * 1.75f;
            parent.movement.EndMovement();
            //Modifies dash speed.
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            //Modify dash duration.
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            //Sets dash timer.
            parent.movement.dashTimer = dashDurationMod.modValue;
            //Sets dash rigidbody vector.
            parent.movement.dashVector = inputVector;
            //Prevent fall.
            parent.TogglePreventFallCollider(false);
            //Ignores enemy collisions.
            parent.ToggleEnemyFloorCollisions(false);
            //Sets animation string.
            animStr = parent.KickAnimStr;

            //Starts kick stopwatch.
            kickStopwatch.IsRunning = true;

            // finishedDashing starts true so FixedUpdate does not dash during the wind-up; Update
            // clears it when the kick starts.
            kickStarted = false;
            tornadoCreated = false;
            finishedDashing = true;
            targetHit = false;
        }

        //Plays and induces attack stuff.
        public override void Update()
        {
            if(!kickStarted)
            {
                // During the wind-up the animation is pinned at animStartTime every frame.
                parent.anim.PlayDirectional(animStr, normalizedTime: animStartTime);
                if(!tornadoCreated)
                {
                    tornadoCreated = true;
                    CreateTornado();
                }
                // Once the 0.15 s kickStopwatch stops, the dash, its effects and the attack all
                // start on this frame.
                if(!kickStopwatch.IsRunning)
                {
                    kickStarted = true;
                    finishedDashing = false;
                    dashStopwatch.IsRunning = true;
                    // Effects are placed from this point: burst at one inputVector ahead,
                    // shockwave at half, wind trail out to five.
                    currentPosition = parent.attackOriginTrans.position;
                    //Plays visual effects.
                    PoolManager.GetPoolItem<DashAirBurst>().Burst(currentPosition + inputVector, inputVector);
                    PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, currentPosition + inputVector * 0.5f,
                        localEulerAngles: Globals.GetRotationVector(inputVector));
                    PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(
                        currentPosition, currentPosition + inputVector * 5f, roundUpValue: 0.5f);
                    //Creates attack.
                    CreateDashAttack();
                    //Plays animation.
                    parent.anim.PlayDirectional(animStr, normalizedTime: animExecTime);
                }
                return;
            }
            // While dashing or during the 0.1 s postStopwatch, the animation loops: past 0.6
            // normalized it jumps back to 0.45.
            if(!finishedDashing || postStopwatch.IsRunning)
            {
                if(parent.anim.AnimPlayed(0.6f)) parent.anim.PlayDirectional(animStr, normalizedTime: 0.45f);
                else parent.anim.PlayDirectional(animStr);
                return;
            }
            // Reached only when the dash is over and postStopwatch has stopped.
            fsm.ChangeState(SlideState.staticID);
        }

        public override void FixedUpdate()
        {
            //Dashes to destination.
            if(!finishedDashing)
            {
                // DashToTarget returning true ends the dash; the attack is still moved on that
                // step.
                if(parent.movement.DashToTarget()) finishedDashing = true;
                if(currentAtk != null)
                {
                    currentAtk.rigidbody2D.MovePosition(AttackPosition);
                    // Example: a starting multiplier of 4 at half of dashStopwatch gives Lerp(4,
                    // 20, 0.5) = 12.
                    currentAtk.knockbackMultiplierOverride = Mathf.Lerp(dashForceStart, 20f, dashStopwatch.TimePercentage);
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            CleanUpObjects();
        }

        //Cleans up attack box and activates tornado end.
        private void CleanUpObjects()
        {
            if(currentAtk != null)
            {
                if(currentAtk.gameObject != null) Destroy(currentAtk.gameObject);
            }
            // After a hit the tornado already holds the target, so it is left running; otherwise
            // it is stopped.
            if(!targetHit)
            {
                if(currentTK != null) currentTK.StopTornado();
            }
        }

        private void OnTargetHit(Entity ent)
        {
            //Tornado doesn't hit destructibles.
            if(targetHit || ent == null || ent is Destructible || ent.hurtBoxTransform == null) return;
            targetHit = true;
            postStopwatch.IsRunning = true;
            parent.movement.EndMovement();
            parent.movement.moveVector = inputVector;
            // finishedDashing stops FixedUpdate's dash, and MoveToMoveVector(20) carries the
            // player forward along inputVector instead.
            finishedDashing = true;
            parent.movement.MoveToMoveVector(20f);
            // The attack widens from 1 to 1.75, snaps to the target's hurt box and is destroyed
            // after 0.05 s.
            if(currentAtkCol != null) currentAtkCol.radius = 1.75f;
            if(currentAtk != null)
            {
                currentAtk.transform.position = ent.hurtBoxTransform.position;
                if(currentAtk.gameObject != null) Destroy(currentAtk.gameObject, 0.05f);
            }
            if(currentTK != null) currentTK.SetHitTarget(ent);
        }

        private void CreateDashAttack()
        {
            // Spawned at AttackPosition with OnTargetHit subscribed and a NegateProjectiles
            // component added; the tornado is set to follow it.
            currentAtk = this.ChaosInst<Attack>(Attack.CirclePrefab, givenPosition: AttackPosition);
            currentAtk.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentAtk.knockbackOverwriteVector = inputVector;
            currentAtk.entityCollisionEventHandlers += OnTargetHit;
            currentAtk.gameObject.AddComponent<NegateProjectiles>();
            currentAtkCol = currentAtk.GetComponent<CircleCollider2D>();
            currentAtkCol.radius = 1f;
            dashForceStart = currentAtk.atkInfo.knockbackMultiplier;
            if(currentTK != null) currentTK.followTrans = currentAtk.transform;
        }

        private void CreateTornado()
        {
            //Locates tornado on hitbox location instead.
            currentTK = this.ChaosInst<TornadoKickBase>(TornadoKickBase.Prefab, (Vector2)parent.attackOriginTrans.position);
            // Hit count is 10 when empowered, otherwise 7.
            currentTK.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            //Higher awakening.
            currentTK.hitCount = IsEmpowered ? 10 : 7;
        }
    }
}
