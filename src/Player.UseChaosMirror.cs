/*
 * Recasts the player's most recent non-basic, non-dash skill in an empowered form. The constructor
 * subscribes to the player's skill enter and exit events. Entering other skills records the last
 * one, and exiting that recorded skill removes the empowerment and the element status mod that
 * OnEnter added.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity
{
	public class UseChaosMirror : SkillState
	{
		public static string staticID = "UseChaosMirror";
		public UseChaosMirror(FSM fsm, Player parentPlayer) :
			base(staticID, fsm, parentPlayer)
		{
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.7f, 0.8f, 1f);
			empowerMod = new BoolVarStatMod("ChaosMirrorEmpowerMod", true, 10);
			parent.skillEnterEventHandlers += RecordLastSkill;
			parent.skillExitEventHandlers += UnempowerLastSkill;
			statusMod = new NumVarStatMod("ChaosMirrorStatusMod", 1, 10, VarStatModType.Override, false);
			stunMod = new NumVarStatMod("ChaosMirrorStunMod", 3, 10, VarStatModType.Override, false);
		}
		SkillState lastSkillState;
		bool requiresUnempower;
		BoolVarStatMod empowerMod;
		NumVarStatMod statusMod, stunMod;

		/// <summary>
		/// The mirror itself, basic attacks and dashes are ignored, so the recorded skill is always
		/// one the mirror can meaningfully copy.
		/// </summary>
		void RecordLastSkill(SkillState givenSkill)
		{
			if (givenSkill.skillID != staticID)
				if (!givenSkill.isBasic && !givenSkill.isDash)
					lastSkillState = givenSkill;
		}

		/// <summary>
		/// This only fires once per mirror use, on the exit of the same skill the mirror switched
		/// into, and it then clears the flag.
		/// </summary>
		void UnempowerLastSkill(SkillState givenSkill)
		{
			if (requiresUnempower && givenSkill.skillID != staticID)
				if (lastSkillState.skillID == givenSkill.skillID)
				{
					lastSkillState.SetEmpowered(false, empowerMod);
					SetMod(false);
					requiresUnempower = false;
				}
		}

		public void SetMod(bool enableMod = true)
		{
			NumVarStatMod statusMod2 = statusMod;
			string statusModStr = string.Empty;
			// The status stat is picked by the skill's element. Water and Ice both raise freeze
			// chance, and Earth uses the separate stun mod of value 3 on hit-stun duration instead
			// of the value 1 override. Any other element leaves the string empty, so no mod is
			// added or removed.
			switch (lastSkillState.element)
			{
				case ElementType.Fire:
					statusModStr = "burnChance";
					break;
				case ElementType.Lightning:
					statusModStr = "shockChance";
					break;
				case ElementType.Air:
					statusModStr = "slowChance";
					break;
				case ElementType.Earth:
					statusMod2 = stunMod;
					statusModStr = "hitStunDurationModifier";
					break;
				case ElementType.Water:
					statusModStr = "freezeChance";
					break;
				case ElementType.Ice:
					statusModStr = "freezeChance";
					break;
				case ElementType.Poison:
					statusModStr = "poisonChance";
					break;
			}
			if (statusModStr == string.Empty)
				return;
			if (enableMod)
				lastSkillState.skillData.AddMod(statusModStr, statusMod2);
			else
				lastSkillState.skillData.RemoveMod(statusModStr, statusMod2.ID);
		}

		public override void OnEnter()
		{
			base.OnEnter();
			if (lastSkillState == null)
				return;
			lastSkillState.SetEmpowered(true, empowerMod);
			SetMod();
			// Charge skills get their cooldown reset so the mirrored cast can go off even if the
			// copied skill is on cooldown.
			if (lastSkillState.isChargeSkill)
				lastSkillState.cooldownRef.Reset();
			requiresUnempower = true;
			// If no skill has been recorded yet, OnEnter returns before this line and the mirror
			// does nothing beyond its base entry.
			parent.fsm.ChangeState(lastSkillState.skillID, false);
		}
	}
}
