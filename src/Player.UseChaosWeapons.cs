/*
 * Runs a buff skill that summons chaos weapons behind the aim point and spends them as the player
 * uses other skills. ExecuteSkill fills cwArray with MaxCount weapons. While the buff is on,
 * SetBuffStatus hooks OnSkillEnter and OnSkillExec into the parent's skill events, and
 * WhileBuffActive re-aims every remaining weapon each frame. A non-ultimate, non-dash skill fires
 * one weapon, and entering an ultimate fires all unqueued ones. The duration stopwatch stops once
 * no weapon is left.
 */
using UnityEngine;
public partial class Player : Entity
{
    public partial class UseChaosWeapons : UseBuffSkill
    {
        public static string staticID = "UseChaosWeapons";
        /// <summary>
        /// Value passed to each weapon by creation index: index 1 gets 6 and index 2 gets 1, so
        /// consecutive weapons alternate between the ends and meet at 3. The array has seven
        /// entries, so creation indices must stay below seven.
        /// </summary>
        private static int[] arrangeArray = new int[] { 0, 6, 1, 5, 2, 4, 3 };

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            // The point sits one inputVector length behind the attack origin, opposite the aim.
            Vector2 posVec = parent.attackOriginTrans.position - (Vector3)inputVector;
            ChaosBurst.Spawn(posVec, 3);
            PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(posVec, "Depart", 0.2f);
            SoundManager.PlayWithDistAndSPR("Teleport", posVec);
            SoundManager.PlayWithDistAndSPR("ChaosSummon", posVec);
            SoundManager.PlayWithDistAndSPR("SlashIntro", posVec, 1.2f);
            parent.movement.moveVector = GetFacingDirectionVector(parent.facingDirection);

            for(int i = 0; i < MaxCount; i++) {
                cwArray[i] = CreateChaosWeapon(posVec, i);
            }

            CameraController.ShakeCamera(0.3f);
        }

        public override void SetBuffStatus(bool givenStatus) {
            base.SetBuffStatus(givenStatus);
            // Removing first keeps a repeated true call from subscribing twice; on false the
            // handlers simply stay removed.
            parent.skillEnterEventHandlers -= OnSkillEnter;
            parent.skillExecEventHandlers -= OnSkillExec;
            if(givenStatus) {
                parent.skillEnterEventHandlers += OnSkillEnter;
                parent.skillExecEventHandlers += OnSkillExec;
            }
        }

        public override void WhileBuffActive() {
            curDirVec = parent.rigidbody2D.velocity.normalized;
            // Normalizing a zero velocity gives zero, so a standing player falls back to the
            // facing direction.
            if(curDirVec == Vector2.zero) {
                curDirVec = GetFacingDirectionVector(parent.facingDirection);
            }

            for(int i = 0; i < MaxCount; i++) {
                if(cwArray[i] != null) {
                    cwArray[i].UpdateOffset(curDirVec);
                }
            }
        }

        private ChaosWeapon CreateChaosWeapon(Vector2 givenPos, int givenIndex) {
            currentCW = (ChaosWeapon)Projectile.CreateProjectile(parent, ChaosWeapon.Prefab, givenPos);
            currentCW.SetVars(parent.skillCategory, skillID, parent.attackOriginTrans, buffDuration, givenIndex, arrangeArray[givenIndex]);
            currentCW.UpdateOffset(inputVector);
            return currentCW;
        }

        private void OnSkillEnter(SkillState givenSkill) {
            if(givenSkill != null) {
                if(givenSkill.isUltimate) {
                    ReleaseAllWeapons(parent.attackOriginTrans.position, parent.GetInputVector());
                }
            }
        }

        private void OnSkillExec(SkillState givenSkill) {
            if(givenSkill == null || givenSkill.isUltimate || givenSkill.isDash) { return; }
            curDirVec = parent.GetInputVector();
            ReleaseChaosWeapon(parent.attackOriginTrans.position, curDirVec);
        }

        private void ReleaseAllWeapons(Vector2 givenPos, Vector2 givenVec) {
            for(int i = 0; i < MaxCount; i++) {
                if(cwArray[i] != null) {
                    // Weapons already queued for release keep their slot and are neither fired nor
                    // cleared here.
                    if(!cwArray[i].releaseQueued) {
                        cwArray[i].FireWeapon(givenPos, givenVec);
                        cwArray[i] = null;
                    }
                }
            }
            durationStopwatch.IsRunning = false;
        }

        private void ReleaseChaosWeapon(Vector2 givenPos, Vector2 givenVec) {
            int activeIndex = ActiveIndex;
            if(activeIndex > -1) {
                cwArray[activeIndex].FireWeapon(givenPos, givenVec);
                cwArray[activeIndex] = null;
            }

            // ActiveIndex is read again after the slot was nulled. A negative value means the last
            // weapon just left, which stops the buff timer.
            if(ActiveIndex < 0) {
                durationStopwatch.IsRunning = false;
            }
        }
    }
}
