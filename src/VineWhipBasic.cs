/*
 * Three-step basic melee combo whose final step hits at a higher skill level and, when empowered,
 * repeats up to three times by replaying the last hand animation within the same state. Earlier
 * steps knock enemies back diagonally, mixing the aim with a sideways push.
 */
using UnityEngine;

public partial class Player : Entity
{
	public class VineWhipBasic : MeleeAttackState
	{
		public static string staticID = "VineWhipBasic";
		// Define class-exclusive variables

			int hitCounter;
			bool isFinalHit;
			VineWhipObject currentVW;

			int maxHitCount = 1;
			int finalAtkLevel = 2;

		public VineWhipBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			isBasic = true;
			isMeleeSkill = true;

			attackPrefab = VineWhipObject.Prefab;
			setParent = false;

			destroyAttackObjectOnExit = false;

			updateSkillLevel = false;

			maxComboCount = 3;

			animStartTime = 0.1f;
			animExecTime = 0.25f;

			baseCancelThreshold = 0.4f;
			finalCancelThreshold = 0.55f;
			baseRunThreshold = 0.6f;
			finalRunThreshold = odPauseValue;

			baseExitThreshold = 1;
			finalExitThreshold = 1;

			alwaysStartForehand = true;

			attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 5, 10,
				VarStatModType.OverrideWithMods);

			finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 0.125f, 10,
				VarStatModType.OverrideWithMods);

			autoHoldStat.BaseValue = true;

			animNames = new string[]{"Stab", "Backhand", "Forehand"};
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);

			if(IsEmpowered)
			{
				maxHitCount = 3;
				finalAtkLevel = 3;
			}
			else
			{
				maxHitCount = 1;
				finalAtkLevel = 2;
			}
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			// isFinalHit holds once no combo hits remain; that hit also executes later in its
			// animation, at 0.35 instead of 0.25.
			hitCounter = 1;
			isFinalHit = HitsRemaining == 0;
			animExecTime = isFinalHit ? 0.35f : 0.25f;
		}
		
		public override void ExecuteAttack()
		{
			// Non-final steps use level 1; the final step uses 2, or 3 when empowered.
			SetSkillLevel(isFinalHit ? finalAtkLevel : 1);

			// Note: Bugged for attackScale of parent
			if(!parent.isFacingRight)
				calcScaleVector.x *= -1;

			base.ExecuteAttack();

			// Knockback is the aim plus its perpendicular, the side chosen by the forehand flag
			// and flipped when facing left, then normalised.
			if(!isFinalHit)
				currentAttackObject.attack.knockbackOverwriteVector =
					(inputVector + (Globals.GetPerpendicular(inputVector, parent.forehandAnimPlayed)
					* (parent.isFacingRight ? 1 : -1))).normalized;
		}

		public override void AnnounceSkillExecuteEvent()
		{
			// Used to prevent stat adjustment while a combo is in progress
			if(!isFinalHit || hitCounter >= maxHitCount)
				base.AnnounceSkillExecuteEvent();
		}

		public override bool ExitToSkillOrRunOrIdle()
		{
			// Past baseCancelThreshold on a final hit with repeats left, hitCounter rises,
			// attackExecuted resets so the attack fires again, and returning false keeps the
			// state. Empowered, maxHitCount 3 gives hits at counters 1, 2 and 3, and only the
			// third announces the skill execute.
			if(isFinalHit && hitCounter < maxHitCount
				&& parent.anim.AnimPlayed(baseCancelThreshold))
			{
				hitCounter++;
				attackExecuted = false;
				parent.anim.PlayDirectional(parent.LastHandAnimStr, normalizedTime:0.3f);
				return false;
			}

			return base.ExitToSkillOrRunOrIdle();
		}
	}
}
