/*
 * Spawns the flame swirl attack. StartFlameSwirl turns the player, picks a directional animation,
 * pushes the player along the move vector and fills flameSwirlArray with swirls built by
 * CreateFlameSwirl. The ultimate builds ultSwirlCount swirls spread around a circle, and the
 * normal cast builds one swirl along the input direction.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public partial class Player : Entity
{
    public partial class UseFlameSwirl : SkillState
    {
        public static string staticID = nameof(UseFlameSwirl);
        private static int ultSwirlCount = 3;
        private static float swirlTime = 0.3f;
        private static float swirlMoveSpeed = 24f;

        private void StartFlameSwirl()
        {
            CameraController.ShakeCamera(0.2f);

            // Even counter values face along inputVector and odd ones face the opposite way, so
            // successive swirls alternate facing; for example, counter 3 faces the player position
            // minus inputVector.
            parent.FaceTarget((Vector2)parent.transform.position + inputVector * (counter % 2 == 0 ? 1 : -1));

            parent.anim.PlayDirectional(parent.isFacingRight ? parent.ForehandAnimStr : parent.BackhandAnimStr,
                -1, animStartTime);

            if (isUltimate)
            {
                // The ultimate pushes at 24 * 1.75 = 42 instead of the base 24.
                parent.movement.MoveToMoveVector(swirlMoveSpeed * 1.75f);
                
                for (int i = 0; i < ultSwirlCount; i++)
                {
                    // Each swirl gets its own direction from GetRotatedCircleVector, based on the
                    // swirl count, its index and inputVector.
                    flameSwirlArray[i] = CreateFlameSwirl(
                        Globals.GetRotatedCircleVector(ultSwirlCount, i, inputVector));
                }
            }
            else
            {
                parent.movement.MoveToMoveVector(swirlMoveSpeed);
                flameSwirlArray[0] = CreateFlameSwirl(inputVector);
            }
        }

        private FlameSwirl CreateFlameSwirl(Vector2 givenVector)
        {
            currentFS = this.ChaosInst<FlameSwirl>
                (FlameSwirl.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(givenVector));
            currentFS.isEmpowered = IsEmpowered;
            // The swirl is given the attack origin transform to follow.
            currentFS.followTrans = parent.attackOriginTrans;
            currentFS.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);

            // Ultimate swirls use a fixed count of 2 at 0.5 s each. Normal swirls keep the
            // prefab's swirlCount and take the 0.3 s class default.
            if (isUltimate)
            {
                currentFS.swirlCount = 2;
                currentFS.swirlTime = 0.5f;
            }
            else
                currentFS.swirlTime = swirlTime;

            return currentFS;
        }
    }
}
