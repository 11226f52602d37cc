/*
 * Two-hit grab-and-punch melee skill. OnEnter dashes along the input direction with a circle
 * hitbox parented to the attack origin and plays the forehand, which flips forehandAnim to false
 * so SetHitTarget starts accepting hits. A valid hit stops the dash, drags grabbable targets in
 * front of the player and attaches a FrostPunchCube to targets with health. Update then plays the
 * backhand when the animation ends or the skill button is pressed again, re-arming the hitbox as a
 * level 2 attack that is destroyed on the following Update. Once the backhand has played, the
 * state exits.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFrostPunch : SkillState
    {
        public static string staticID = nameof(UseFrostPunch);

        private GameObject currentAttackObj;
        private Attack currentAttack;
        private Entity targetEntity;
        private FrostPunchCube frostPunchCube;
        private bool markAtkForDestroy;
        private bool finishedDashing;
        /// <summary>
        /// Subtracted from the target's hurt-box height when working out where a grabbed target is
        /// placed.
        /// </summary>
        private float playerHeightOffset = 0.9f;
        private bool canGrab;
        private Vector3 targetHeightOffset;
        private Vector2 dashVec;
        private bool forehandAnim;

        public UseFrostPunch(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            cancelThreshold = odPauseValue;
            exitThreshold = odPauseValue;
            startCooldownOnEnter = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            finishedDashing = false;
            canGrab = false;
            // dashVec stays fixed for the whole state, so SetHitTarget places the grabbed target
            // along the dash direction even after inputVector is re-read for the backhand.
            dashVec = GetInputVector(true, true);
            parent.movement.dashVector = dashVec;

            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            SoundManager.PlayAudio("Dash");

            // Fall prevention and enemy floor collisions are off during the dash; SetHitTarget and
            // OnExit turn them back on.
            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);
            
            inputVector = GetInputVector(true, true);
            // The hitbox is a child of the attack origin, one input vector ahead, so it moves with
            // the player.
            currentAttackObj = Instantiate(Attack.CirclePrefab, parent.attackOriginTrans.position + (Vector3)inputVector,
                Quaternion.identity, parent.attackOriginTrans);
            currentAttack = currentAttackObj.GetComponent<Attack>();
            currentAttackObj.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            currentAttack.SetAttackInfo(parent.skillCategory, staticID, 1);
            // SetHitTarget is added only here and is removed when the backhand re-arms the hitbox.
            currentAttack.entityCollisionEventHandlers += SetHitTarget;

            targetEntity = null;
            markAtkForDestroy = false;
            // PlayAttackAnimation plays the forehand and then flips this to false, which Update
            // and SetHitTarget treat as the dash phase.
            forehandAnim = true;
            PlayAttackAnimation();
        }

        public override void Update()
        {
            // markAtkForDestroy is set when the backhand hitbox is activated, so the hitbox is
            // destroyed on the following Update rather than the same one.
            if (markAtkForDestroy)
                Destroy(currentAttackObj);

            // Backhand attack
            if (!forehandAnim && (parent.anim.AnimPlayed(1f) 
                || (parent.inputDevice.GetButtonDown("Skill" + skillSlot) )))
            {
                // Skill / Dash cancel
                if (CancelToDash(false) || CancelToSkills(false))
                    return;
            
                // The backhand aims at the current input, which may differ from dashVec.
                inputVector = GetInputVector(true, true);

                // The hitbox is re-armed only while it and its attack info still exist; otherwise
                // only the backhand animation plays.
                if (currentAttackObj != null && currentAttack != null && currentAttack.atkInfo != null)
                {
                    currentAttack.knockbackOverwriteVector = inputVector;
                    currentAttack.SetAttackInfo(parent.skillCategory, staticID, 2);
                    // Unsubscribing keeps collisions of the re-armed hitbox from running the grab
                    // logic again.
                    currentAttack.entityCollisionEventHandlers -= SetHitTarget;

                    if (targetEntity != null)
                    {
                        // Knockback is computed from the player toward the grabbed target, using
                        // the level 2 multiplier and overwrite setting.
                        currentAttack.atkInfo.knockbackVector = 
                            currentAttack.GetKnockbackVector(targetEntity.transform.position, parent.transform.position,
                                currentAttack.atkInfo.knockbackMultiplier, currentAttack.atkInfo.knockbackOverwrite);

                        // A target with no health has nothing to call TakeDamage on, so the hitbox
                        // is moved onto its hurt box and re-enabled to strike by collision. A
                        // target with health takes the level 2 hit at once.
                        if (targetEntity.health == null)
                        {
                            currentAttackObj.transform.SetParent(targetEntity.transform);
                            currentAttackObj.transform.position = targetEntity.hurtBoxTransform.position;
                            currentAttackObj.gameObject.SetActive(true);
                        }
                        else targetEntity.health.TakeDamage(currentAttack.atkInfo, parent);
                    }
                    else
                    {
                        // With no grabbed target, the hitbox reappears one input vector ahead of
                        // the attack origin.
                        currentAttackObj.transform.position = parent.attackOriginTrans.position + (Vector3)inputVector;
                        currentAttackObj.gameObject.SetActive(true);
                    }

                    // Also activates the cube's own level 3 attack on the grabbed target.
                    if (frostPunchCube != null)
                        frostPunchCube.attack.gameObject.SetActive(true);

                    markAtkForDestroy = true;
                }

                PlayAttackAnimation();
            }

            else if (parent.anim.AnimPlayed(1f))
                ExitToSkillOrRunOrIdle();
        }

        public override void FixedUpdate()
        {
            if (!finishedDashing)
            {
                if (currentAttack != null)
                    currentAttack.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
                
                // True from DashToTarget means the dash is over; SetHitTarget can also end it
                // early by setting finishedDashing.
                if (!parent.movement.DashToTarget())
                    return;

                finishedDashing = true;
            }
        }

        public override void OnExit()
        {
            // Destroying here also covers exits that happen before markAtkForDestroy is ever set.
            Destroy(currentAttackObj);

            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);

            base.OnExit();
        }

        public void SetHitTarget(Entity entity)
        {
            // Hits count only in the dash phase, while forehandAnim is false; once the backhand
            // plays they are ignored.
            if (forehandAnim)
                return;

            if (entity == null || entity.transform == null)
                return;

            if (entity.fsm.currentStateName.Contains("Dead"))
                return;

            targetEntity = entity;
            // The hitbox is hidden while the target is held, and the backhand re-enables it.
            currentAttackObj.gameObject.SetActive(false);
            finishedDashing = true;

            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);

            parent.movement.EndMovement();
            // Only targets with health that don't ignore the hurt state and have non-kinematic
            // bodies are dragged. They land at player + dashVec + (hurt-box height above origin -
            // 0.9) up; for example, a hurt box 1.2 above gives 0.3 up.
            canGrab = targetEntity.health != null && !targetEntity.health.IgnoreHurtState && !targetEntity.rigidbody2D.isKinematic;

            // Calculate height offset
            targetHeightOffset = new Vector3(0f, targetEntity.hurtBoxTransform.position.y - targetEntity.transform.position.y - playerHeightOffset);
    
            // Move grab target to projected point
            if (canGrab)
                targetEntity.rigidbody2D.MovePosition(parent.transform.position + (Vector3)dashVec + targetHeightOffset);

            // Create attack cube on target
            if (entity.health != null)
            {
                // The cube spawns half a unit above the target and then follows it at that same
                // offset.
                GameObject fistCubeGo = Instantiate(FrostPunchCube.Prefab, targetEntity.transform.position + Vector3.up / 2f, Quaternion.identity);
                frostPunchCube = fistCubeGo.GetComponent<FrostPunchCube>();
                frostPunchCube.attack.SetAttackInfo(parent.skillCategory, staticID, 3);
                frostPunchCube.parentEntity = targetEntity;

                if (targetEntity.floorContact != null)
                {
                    // The target's floor-contact layer is saved on the cube before it is switched
                    // to AllyFloorContact.
                    frostPunchCube.ogLayerMask = targetEntity.floorContact.layer;
                    targetEntity.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");
                    targetEntity.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");
                }

                frostPunchCube.followTransform.followTransform = targetEntity.transform;
                frostPunchCube.followTransform.followOffset = Vector3.up / 2f;
                frostPunchCube.activated = true;
            }
            
            SetSkillSlot();
        }

        private void PlayAttackAnimation()
        {
            // The forehand starts at 0.1 and the backhand at 0.5; the flag flips after each call,
            // so successive calls alternate.
            parent.anim.PlayDirectional((forehandAnim ? "Forehand" : "Backhand") + parent.facingDirection,
                -1, forehandAnim ? 0.1f : 0.5f);
            forehandAnim = !forehandAnim;
        }
    }
}
