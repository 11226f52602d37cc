/*
 * Spawns and manages the vine whip used by the vine jump. CreateVineJump places a whip at the
 * attack origin, rotated toward the input, and subscribes OnAttackEnd. When the whip ends,
 * OnAttackEnd stores the end position in targetPosition and sets atkCompleted. OnKickHit redirects
 * targetPosition to the struck collider and plays a kick, an earth burst and a sound. CleanUp
 * unhooks both handlers, ends the whip and destroys the kick attack object; it relies on the
 * shared fields currentVJ and currentAtk.
 */
using Chaos;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    public partial class UseVineJump : BaseJumpState
	{
		public static string staticID = "UseVineJump";

		private void CreateVineJump() {
			currentVJ = this.ChaosInst<VineJumpWhip>(VineJumpWhip.Prefab, (Vector2)parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));
			if (IsEmpowered) {
				currentVJ.transform.localScale *= 1.25f;
			}
			currentVJ.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentVJ.attack.knockbackOverwriteVector = inputVector;
			// Removing before adding means OnAttackEnd is subscribed at most once on this whip,
			// even if the same object is handed back again.
			currentVJ.attackEndEventHandlers -= OnAttackEnd;
			currentVJ.attackEndEventHandlers += OnAttackEnd;
		}

		private void OnAttackEnd(Vector2 givenPosition) {
			targetPosition = givenPosition;
			atkCompleted = true;
            if (currentVJ != null) {
                // Unsubscribing here stops any later end event from this whip from overwriting
                // targetPosition.
                currentVJ.attackEndEventHandlers -= OnAttackEnd;
            }
		}

		private void OnKickHit(Collider2D givenCol) {
			if (givenCol != null) {
				parent.anim.PlayDirectional(parent.KickAnimStr, -1, 0.4f);
				targetPosition = givenCol.transform.position;
				// The burst is placed one input-vector length past the hit collider. For example,
				// a hit at (4,2) with input (1,0) puts the burst at (5,2).
				EarthBurst.CreateBurst(targetPosition + inputVector, string.Empty, string.Empty, 1, 2f);
				SoundManager.PlayWithDistAndSPR("ShatterStone", targetPosition, 1f);
			}
		}

		private void CleanUp() {
			if (currentVJ != null) {
				currentVJ.attackEndEventHandlers -= OnAttackEnd;
				// The handler is removed before EndAttack, so an end event raised while cleaning
				// up does not reach OnAttackEnd.
				currentVJ.EndAttack();
				currentVJ = null;
			}

			if (currentAtk != null) {
				currentAtk.attackCollisionEventHandlers -= OnKickHit;
				if (currentAtk.gameObject != null) {
					Destroy(currentAtk.gameObject);
				}
				currentAtk = null;
			}
		}
	}
}
