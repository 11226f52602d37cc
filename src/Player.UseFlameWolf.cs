/*
 * Dash-strike skill. OnEnter starts a dash along the input direction, carries a circle hitbox
 * ahead of the player and leaves a fire particle trail. FixedUpdate advances the dash until it
 * ends or the hitbox touches an entity; either way OnTargetHit clears the hitbox and trail and
 * starts a stopwatch. Update waits on that stopwatch to fire one FireBlast burst, or two bursts
 * 0.2 s apart when empowered, then leaves the state. The dash speed and duration mods added on
 * enter are removed in OnExit.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player
{
    public class UseFlameWolf : SkillState
    {
        public static string staticID = nameof(UseFlameWolf);

        private NumVarStatMod speedMod;
        private NumVarStatMod durationMod;
        private Vector2 currentPosition;
        private Vector3 currentRotation;
        private Attack currentAtk;
        private GameObject currentAtkObj;
        private FireBurst fireBurst;
        /// <summary>
        /// The value handed to the trail emitter each physics step; it starts at 12 and counts down
        /// to a floor of 2.
        /// </summary>
        private int particleCounter;
        private bool finishedDashing;
        private bool targetHit;
        private bool atkCompleted;
        /// <summary>
        /// True once the empowered pre-burst has fired. OnEnter sets it to !IsEmpowered, so
        /// non-empowered casts go straight to the final burst.
        /// </summary>
        private bool empCompleted;
        private int atkStopwatchID;
        private FireBlast currentFB;

        public UseFlameWolf(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt)
        {
            isMovementSkill = true;
            isMeleeSkill = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f);

            // Override mods that hold dash speed at 60 and dash duration at 0.08 while this state
            // is active.
            speedMod = new NumVarStatMod(skillID, 60f, 10, VarStatModType.OverrideWithMods, false);
            durationMod = new NumVarStatMod(skillID, 0.08f, 10, VarStatModType.OverrideWithMods, false);
        }

        public override void OnEnter()
        {
            BaseOnEnter();
            // ExecuteSkill is called right at entry, before the input vector is re-read below.
            ExecuteSkill();

            inputVector = GetInputVector(true, true);

            finishedDashing = false;
            targetHit = false;
            atkCompleted = false;
            empCompleted = !IsEmpowered;
            particleCounter = 12;

            parent.movement.dashSpeedStat.AddMod(speedMod);
            parent.movement.dashDurationStat.AddMod(durationMod);
            // The dash timer is seeded directly from the mod value (0.08), not read back from the
            // stat.
            parent.movement.dashTimer = durationMod.modValue;
            parent.movement.dashVector = inputVector;
            parent.movement.moveVector = inputVector;
            parent.anim.PlayDirectional(parent.SlideAnimStr);

            // Trail particles are rotated to face back along -inputVector.
            currentRotation = Globals.GetRotationVector(-inputVector);

            currentAtk = this.ChaosInst<Attack>(Attack.CirclePrefab);
            currentAtkObj = currentAtk.gameObject;
            currentAtkObj.transform.localScale *= 1.5f;
            currentAtk.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentAtk.knockbackOverwriteVector = inputVector;
            // Removing the handler before adding it keeps OnTargetHit attached at most once to
            // this attack object.
            currentAtk.entityCollisionEventHandlers -= OnTargetHit;
            currentAtk.entityCollisionEventHandlers += OnTargetHit;

            fireBurst = Instantiate(FireBurst.Prefab).GetComponent<FireBurst>();
            fireBurst.SetSortLayer("Effect");

            SoundManager.PlayWithDistAndSPR("FireWallStart", parent.transform.position, 1f);
        }

        public override void Update()
        {
            // Nothing happens until the dash ends or hits, because OnTargetHit sets targetHit in
            // both cases.
            if (!targetHit)
                return;

            if (atkCompleted)
            {
                ExitToSkillOrRunOrIdle();
                return;
            }

            // Empowered casts can cancel into a dash only after the dash is over and the pre-burst
            // has fired.
            if (finishedDashing && IsEmpowered && empCompleted)
            {
                if (CancelToDash(true))
                    return;
            }
            
            // Empowered trace: the first tick fires the pre-burst, sets empCompleted and restarts
            // a 0.2 s timer; the next tick fires the final burst and sets atkCompleted; the
            // following Update exits. Non-empowered casts fire the final burst on the first tick.
            if (ChaosStopwatch.Check(atkStopwatchID))
            {
                CreateAttackBurst(parent.attackOriginTrans.position, !empCompleted);
                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, 0.25f);

                if (empCompleted)
                    atkCompleted = true;
                else
                {
                    empCompleted = true;
                    atkStopwatchID = ChaosStopwatch.Begin(0.2f);
                }
            }
        }

        public override void FixedUpdate()
        {
            if (!finishedDashing)
            {
                // The hitbox is kept one input vector ahead of the attack origin while dashing.
                currentPosition = (Vector2)parent.attackOriginTrans.position + inputVector;
                currentAtk.rigidbody2D.MovePosition(currentPosition);
                HandleParticleTrail(currentPosition);

                // True from DashToTarget means the dash has ended. An end without a hit is passed
                // to OnTargetHit with no entity, which picks the shorter 0.08 s delay.
                if (!parent.movement.DashToTarget())
                    return;

                finishedDashing = true;
                OnTargetHit(null);
                parent.movement.MoveToMoveVector(IsEmpowered ? 20f : 10f);
            }
        }

        private void HandleParticleTrail(Vector2 givenPosition)
        {
            if (fireBurst == null)
                return;

            // The emitted value runs 11, 10, ... and reaches 2 on the tenth step, then stays
            // there.
            particleCounter = Mathf.Max(2, particleCounter - 1);
            fireBurst.EmitSingle(particleCounter, givenPosition, localEulerAngles: currentRotation);
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.movement.dashSpeedStat.RemoveMod(speedMod);
            parent.movement.dashDurationStat.RemoveMod(durationMod);
            CleanUpObjects();
        }

        private void CleanUpObjects()
        {
            // This can run twice, from OnTargetHit and again from OnExit, so each reference is
            // checked first and nulled after release.
            if (currentAtk != null)
            {
                currentAtk.entityCollisionEventHandlers -= OnTargetHit;
                currentAtk = null;
            }

            if (currentAtkObj != null)
            {
                Destroy(currentAtkObj);
                currentAtkObj = null;
            }

            if (fireBurst != null && fireBurst.gameObject != null)
            {
                // The burst object lingers for 2 s before it is destroyed, so the particles
                // already emitted are not cut off at once.
                Destroy(fireBurst.gameObject, 2f);
                fireBurst = null;
            }
        }

        private void OnTargetHit(Entity givenEnt)
        {
            // Ignores a second call, whether it comes from another collision or from the dash
            // ending in FixedUpdate.
            if (targetHit)
                return;

            targetHit = true;
            // Setting finishedDashing stops FixedUpdate from touching currentAtk, which
            // CleanUpObjects releases below.
            finishedDashing = true;
            parent.movement.MoveToMoveVector(IsEmpowered ? 20f : 10f);

            FlameWolfEffect wolfEffect = this.ChaosInst<FlameWolfEffect>(FlameWolfEffect.Prefab,
                     parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));
            
            wolfEffect.playHitEffect = true;

            CleanUpObjects();
            parent.anim.PlayDirectional(parent.SlideAnimStr);

            // A hit on an entity delays the burst by 0.15 s; a dash that ends with no entity
            // (givenEnt null) waits 0.08 s.
            atkStopwatchID = ChaosStopwatch.Begin(givenEnt == null ? 0.08f : 0.15f);
            FlameBurst.CreateBurst(parent.attackOriginTrans.position, string.Empty, string.Empty, 1, 0.5f, true);
            CameraController.ShakeCamera(0.3f);
        }

        private void CreateAttackBurst(Vector2 givenPosition, bool givenEmp)
        {
            // The blast spawns half an input vector behind the given point. The explosion, effect
            // and sounds below use a point one full vector ahead of it.
            currentFB = this.ChaosInst<FireBlast>(FireBlast.Prefab,
                givenPosition - inputVector * 0.5f, givenQuaternion: Globals.GetRotationQuaternion(inputVector));

            currentFB.attack.knockbackOverwriteVector = inputVector;
            currentFB.anim.speed = 2f;
            currentFB.skipParticleEmission = true;
            givenPosition += inputVector;

            // The empowered pre-burst uses attack level 2 and smaller SpawnExplosion arguments.
            // The final burst uses level 3.
            if (givenEmp)
            {
                currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
                FireExplosion.SpawnExplosion(givenPosition, 1f, 1f, 25, 15);
            }
            else
            {
                currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, 3);
                FireExplosion.SpawnExplosion(givenPosition, 2f, 1f, 40, 25);
            }

            this.ChaosInst<FlameWolfEffect>(FlameWolfEffect.Prefab,
                givenPosition, givenQuaternion: Globals.GetRotationQuaternion(inputVector));

            FlameBurst.CreateBurst(givenPosition, string.Empty, string.Empty, 1, 1f, true);

            SoundManager.PlayWithDistAndSPR("FireBlast", givenPosition, 1.2f);
            SoundManager.PlayWithDistAndSPR("FireWallStart", givenPosition);

            CameraController.ShakeCamera(0.5f);
        }
    }
}
