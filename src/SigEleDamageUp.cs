/*
 * Cursed item with three effects. It boosts the non-status damage of the signature skill's element
 * with a 0.5 multiplicative mod, cuts other elements' damage with a -0.5 mod, and applies a
 * multiplicative 0.33 mod to damage taken. Activation and deactivation run the same method. That
 * method caches the signature skill, applies or removes the mods, and subscribes a handler that
 * refreshes the cache when a skill is picked up, dropped or removed.
 */
using UnityEngine;

public class SigEleDamageUp : Item {

	public static string staticID = "SigEleDamageUp";
	private NumVarStatMod damageUpMod;
	private NumVarStatMod damageDownMod;
	private NumVarStatMod hurtMod;
	private Player.SkillState sigSkill;

	public SigEleDamageUp()
	{
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		hurtMod = new NumVarStatMod(ID, 0.33f, 10, VarStatModType.Multiplicative);
		damageUpMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Multiplicative);
		damageDownMod = new NumVarStatMod(ID, -0.5f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(damageUpMod) + " | " + PercentToStr(damageDownMod, "-") + " | " + PercentToStr(hurtMod); } }

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		if(!SetParentAsPlayer()) { return; }
		// The two filters used just below read sigSkill's element, so it is cached first.
		sigSkill = parentPlayer.GetSignatureSkill();
		parentEntity.health.damageTakenStat.Modify(hurtMod, givenStatus);
		StatManager.ModifyAllStatData(damageUpMod, parentSkillCategory, "damage", DamageUpCheck, givenStatus);
		StatManager.ModifyAllStatData(damageDownMod, parentSkillCategory, "damage", DamageDownCheck, givenStatus);
		// Removing all three handlers before re-adding keeps one subscription each across repeated
		// activations.
		parentPlayer.skillPickUpEventHandlers -= OnSkillChange;
		parentPlayer.skillDropEventHandlers -= OnSkillChange;
		parentPlayer.skillRemoveEventHandlers -= OnSkillChange;
		if(givenStatus)
		{
			parentPlayer.skillPickUpEventHandlers += OnSkillChange;
			parentPlayer.skillDropEventHandlers += OnSkillChange;
			parentPlayer.skillRemoveEventHandlers += OnSkillChange;
		}
	}

	/// <summary>
	/// Every non-status entry passes exactly one of this check and DamageDownCheck, so it gets
	/// either the boost or the cut, never both.
	/// </summary>
	private bool DamageUpCheck(StatData givenStatData)
	{
		return (!givenStatData.GetValue<bool>("isStatusEffect") && givenStatData.GetValue<string>("elementType") == sigSkill.element.ToString());
	}

	private bool DamageDownCheck(StatData givenStatData)
	{
		return (!givenStatData.GetValue<bool>("isStatusEffect") && givenStatData.GetValue<string>("elementType") != sigSkill.element.ToString());
	}

	/// <summary>
	/// Refreshes the cached signature skill when any skill is picked up, dropped or
	/// removed.
	/// </summary>
	private void OnSkillChange(Player.SkillState givenSkill)
	{
		// Only the cached skill changes here; no stat updates run in this handler.
		if(!SetParentAsPlayer()) { return; }
		sigSkill = parentPlayer.GetSignatureSkill();
	}
}
