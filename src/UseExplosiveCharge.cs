/*
 * Dash attack that carries a circular fire hitbox with the player. OnEnter turns off the
 * fall-prevention and enemy-floor colliders, launches the player along inputVector at speed 40 and
 * creates the attack. FixedUpdate keeps the attack's rigidbody on the attack origin until the
 * skill executes. ExecuteSkill and OnExit both tear the attack down through EndAttack, which also
 * restores the two colliders. Each entity the attack hits spawns a FireBomb at its hurt box.
 */
using UnityEngine;
using Chaos;

public partial class Player {
   public class UseExplosiveCharge : Player.SkillState {
      public UseExplosiveCharge(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         isMeleeSkill = true;
         isMovementSkill = true;
         allowSelfTransition = true;

         SetAnimTimes(0f, 0.2f, 0.5f, 0.6f, 0.7f, odPauseValue);
         InitChargeSkillSettings(3, 0f, skillData, this);
         pSysOverride = new ParticleSystemOverride() {radius = 0.25f};
      }

      public static string staticID = "UseExplosiveCharge";
      private static GameObject _prefab;
      public static GameObject Prefab {
         get {
            return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ExplosiveCharge.prefab"));
         }
      }
      public override string OnEnterAnimStr => parent.SlideAnimStr;

      private ParticleEffect effectEmitter;
      private Attack currentAtk;
      private Rigidbody2D currentAtkRB;
      /// <summary>
      /// This field is static, so all instances share one override, and each constructor call
      /// replaces it with an equal radius-0.25 value.
      /// </summary>
      private static ParticleSystemOverride pSysOverride;

      public override void OnEnter() {
         base.OnEnter();

         parent.TogglePreventFallCollider(false);
         parent.ToggleEnemyFloorCollisions(false);
         parent.movement.moveVector = inputVector;
         parent.movement.MoveToMoveVector(speedOverride: 40f);
         CreateAttack();
      }

      public override void FixedUpdate() {
         base.FixedUpdate();

         // Moving the attack through its Rigidbody2D keeps it on the moving attack origin during
         // the dash; following stops once skillExecuted is set.
         if(!skillExecuted && currentAtkRB != null && parent.attackOriginTrans != null) {
            currentAtkRB.MovePosition(parent.attackOriginTrans.position);
         }
      }

      public override void ExecuteSkill() {
         base.ExecuteSkill();
         EndAttack();
      }

      public override void OnExit() {
         base.OnExit();
         EndAttack();

         // Movement is ended only when falling back to the default state, so a chained state is
         // entered without this call.
         if(fsm.nextStateName == fsm.defaultStateName) {parent.movement.EndMovement();}
      }

      private void CreateAttack() {
         currentAtk = Globals.ChaosInst<Attack>(Attack.CirclePrefab, parent.attackOriginTrans, parent.attackOriginTrans.position);
         currentAtk.GetComponent<CircleCollider2D>().radius = odPauseValue;
         currentAtkRB = currentAtk.GetComponent<Rigidbody2D>();
         currentAtk.SetAttackInfo(parent.skillCategory, skillID, skillLvOne);
         currentAtk.knockbackOverwriteVector = inputVector;
         // Removing before adding leaves exactly one OnTargetHit subscription even if it was
         // already attached.
         currentAtk.entityCollisionEventHandlers -= OnTargetHit;
         currentAtk.entityCollisionEventHandlers += OnTargetHit;
         CameraController.ShakeCamera();

         PoolManager.GetPoolItem<FireBurst>().EmitSingle(skillLvThree, parent.attackOriginTrans.position + (Vector3)inputVector * 0.5f, localEulerAngles: Globals.GetRotationVector(inputVector));
         effectEmitter = PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter");
         effectEmitter.reqFollowTrans = true;
         effectEmitter.Play(overdriveMaxValue, parent.attackOriginTrans.position, pSysOverride, followTransform: parent.attackOriginTrans);

         SoundManager.PlayWithDistAndSPR("FireWallStart", parent.transform.position);
      }

      private void EndAttack() {
         // EndAttack runs from both ExecuteSkill and OnExit; clearing currentAtk makes the second
         // call return here, so the colliders are restored only once.
         if(currentAtk == null) {return;}

         currentAtk.entityCollisionEventHandlers -= OnTargetHit;
         if(currentAtk.gameObject != null) {GameObject.Destroy(currentAtk.gameObject);}
         currentAtk = null;

         if(effectEmitter != null) {
            effectEmitter.Stop();
            effectEmitter = null;
         }

         parent.TogglePreventFallCollider(true);
         parent.ToggleEnemyFloorCollisions(true);
      }

      public void OnTargetHit(Entity givenEnt) {
         // Hits with no hurt box transform are skipped because the FireBomb is placed at that
         // transform.
         if(givenEnt == null || givenEnt.hurtBoxTransform == null) {return;}
         FireBomb.SpawnFireBomb(givenEnt.hurtBoxTransform.position, parent.skillCategory, skillID, givenEnt, odPauseValue, IsEmpowered, inputVector);
      }
   }
}
