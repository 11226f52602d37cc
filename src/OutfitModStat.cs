/*
 * Represents one stat change an outfit makes and applies it to stats as named modifiers.
 * Construction picks a modifier ID and a UI text key for the type. It then builds additive,
 * multiplicative and override numeric modifiers plus a bool modifier from the given values. Each
 * SetModStatus call finds the target stats again for the given player and adds or removes each
 * modifier whose value was nonzero at construction. GetDescription builds the wardrobe text from
 * the same values.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutfitModStat
{
	public enum OutfitModType
	{
		None,
		Health,
		Speed,
		Run,
		Evade,
		Armor,
		CritChance,
		CritDamage,
		Damage,
		Cooldown,
		Pride,
		Fall,
		ODRate,
		ODDamage,
		HealAmount,
		HealCrit,
		Gold,
		Platinum,
		AllowUpgrade
	}

	public OutfitModStat.OutfitModType modType;

	/// <summary>
	/// Set only for Health; it makes SetModStatus copy the stat's modified value into its current
	/// value when allowUpdate is true.
	/// </summary>
	protected bool updateValue;

	/// <summary>
	/// True when the additive plus multiplicative value is positive; it chooses the increase or
	/// decrease text and the sign shown.
	/// </summary>
	protected bool isIncrease;

	/// <summary>
	/// These flags are fixed at construction from nonzero values. Later value changes don't flip
	/// them, so a leveled modifier that reaches 0 is still added.
	/// </summary>
	public bool hasAddValue;

	public NumVarStatMod addModifier;

	public bool hasMultiValue;

	public NumVarStatMod multiModifier;

	public bool hasOverrideValue;

	public NumVarStatMod overrideModifier;

	private BoolVarStatMod boolModifier;

	protected List<NumVarStat> targetNumVarStatList;

	protected List<BoolVarStat> targetBoolVarStatList;

	/// <summary>
	/// Each modifier ID is this prefix, then the kind (Add, Multi, Override, Bool), then
	/// modifierID. This lets removal by ID find exactly what was added. Types with an empty
	/// modifierID share IDs.
	/// </summary>
	protected string modIDPrefix = "OutfitModifier";

	protected string modifierID = string.Empty;

	protected string statDescription = string.Empty;

	/// <summary>
	/// Non-empty only for skill-level stats. It makes SetTargetVarStatList target a field on each
	/// skill's StatData instead of a player stat.
	/// </summary>
	protected string statDataFieldKey = string.Empty;

	public OutfitModStat(OutfitModStat.OutfitModType givenType = OutfitModStat.OutfitModType.None, float addValue = 0f, float multiValue = 0f, float overrideValue = 0f, bool boolValue = false)
	{
		this.Initialize(givenType, addValue, multiValue, overrideValue, boolValue);
	}

	/// <summary>
	/// Copies the current modifier values, not the original arguments, so a leveled modifier is
	/// cloned at its present value.
	/// </summary>
	public OutfitModStat(OutfitModStat givenOM)
	{
		this.Initialize(givenOM.modType, givenOM.addModifier.modValue, givenOM.multiModifier.modValue, givenOM.overrideModifier.modValue, givenOM.boolModifier.modValue);
	}

	/// <summary>
	/// SetInitialVars must run before the modifiers are built, because their IDs use modifierID.
	/// For example, Cooldown with multiplicative -0.1 gives isIncrease false, hasMultiValue true
	/// and the ID OutfitModifierMultiCooldown. Additive and multiplicative modifiers get priority
	/// 10 and the override gets 1.
	/// </summary>
	private void Initialize(OutfitModStat.OutfitModType givenType, float givenAdd, float givenMulti, float givenOver, bool givenBool)
	{
		this.modType = givenType;
		this.SetInitialVars();
		this.isIncrease = (givenAdd + givenMulti > 0f);
		this.hasAddValue = (givenAdd != 0f);
		this.hasMultiValue = (givenMulti != 0f);
		this.hasOverrideValue = (givenOver != 0f);
		this.addModifier = new NumVarStatMod(this.modIDPrefix + "Add" + this.modifierID, givenAdd, 10, VarStatModType.Additive, false);
		this.multiModifier = new NumVarStatMod(this.modIDPrefix + "Multi" + this.modifierID, givenMulti, 10, VarStatModType.Multiplicative, false);
		this.overrideModifier = new NumVarStatMod(this.modIDPrefix + "Override" + this.modifierID, givenOver, 1, VarStatModType.Override, false);
		this.targetNumVarStatList = new List<NumVarStat>();
		this.boolModifier = new BoolVarStatMod(this.modIDPrefix + "Bool" + this.modifierID, givenBool, 10);
		this.targetBoolVarStatList = new List<BoolVarStat>();
	}

	/// <summary>
	/// Pride, Fall, AllowUpgrade and None fall to the default, which leaves the ID part and text
	/// key empty; GetDescription handles these types itself.
	/// </summary>
	private void SetInitialVars()
	{
		switch (this.modType)
		{
		case OutfitModStat.OutfitModType.Health:
			this.modifierID = "Health";
			this.statDescription = "wardrobeUI-statHealth";
			this.updateValue = true;
			break;
		case OutfitModStat.OutfitModType.Speed:
			this.modifierID = "MoveSpeed";
			this.statDescription = "wardrobeUI-statSpeed";
			break;
		case OutfitModStat.OutfitModType.Run:
			this.modifierID = "RunTime";
			this.statDescription = "wardrobeUI-statRun";
			break;
		case OutfitModStat.OutfitModType.Evade:
			this.modifierID = "Evade";
			this.statDescription = "wardrobeUI-statEvade";
			break;
		case OutfitModStat.OutfitModType.Armor:
			this.modifierID = "Armor";
			this.statDescription = "wardrobeUI-statArmor";
			break;
		case OutfitModStat.OutfitModType.CritChance:
			this.modifierID = "CritChance";
			this.statDescription = "wardrobeUI-statCritChance";
			this.statDataFieldKey = StatData.critChStr;
			break;
		case OutfitModStat.OutfitModType.CritDamage:
			this.modifierID = "CritDamage";
			this.statDescription = "wardrobeUI-statCritDamage";
			this.statDataFieldKey = StatData.critDmgStr;
			break;
		case OutfitModStat.OutfitModType.Damage:
			this.modifierID = "Damage";
			this.statDescription = "wardrobeUI-statDamage";
			this.statDataFieldKey = StatData.damageStr;
			break;
		case OutfitModStat.OutfitModType.Cooldown:
			this.modifierID = "Cooldown";
			this.statDescription = "wardrobeUI-statCooldown";
			this.statDataFieldKey = StatData.cdStr;
			break;
		case OutfitModStat.OutfitModType.ODRate:
			this.modifierID = "ODRate";
			this.statDescription = "wardrobeUI-statODRate";
			this.statDataFieldKey = StatData.odProgStr;
			break;
		case OutfitModStat.OutfitModType.ODDamage:
			this.modifierID = "ODDamage";
			this.statDescription = "wardrobeUI-statODDamage";
			this.statDataFieldKey = StatData.odDmgStr;
			break;
		case OutfitModStat.OutfitModType.HealAmount:
			this.modifierID = "HealAmount";
			this.statDescription = "wardrobeUI-statHealAmount";
			break;
		case OutfitModStat.OutfitModType.HealCrit:
			this.modifierID = "HealCrit";
			this.statDescription = "wardrobeUI-statHealCrit";
			break;
		case OutfitModStat.OutfitModType.Gold:
			this.modifierID = "Gold";
			this.statDescription = "wardrobeUI-gold";
			break;
		case OutfitModStat.OutfitModType.Platinum:
			this.modifierID = "Platinum";
			this.statDescription = "wardrobeUI-platinum";
			break;
		default:
			this.modifierID = string.Empty;
			this.statDescription = string.Empty;
			this.statDataFieldKey = string.Empty;
			this.updateValue = false;
			break;
		}
	}

	/// <summary>
	/// Both lists are cleared first because they are rebuilt on every SetModStatus call. Gold and
	/// Platinum target static LootManager modifiers rather than the player's own stats. Fall and
	/// AllowUpgrade go to the bool list, and None adds nothing.
	/// </summary>
	private void SetTargetVarStatList(Player p)
	{
		if (this.targetNumVarStatList != null)
		{
			this.targetNumVarStatList.Clear();
		}
		if (this.targetBoolVarStatList != null)
		{
			this.targetBoolVarStatList.Clear();
		}
		switch (this.modType)
		{
		case OutfitModStat.OutfitModType.Health:
			this.targetNumVarStatList.Add(p.health.healthStat);
			return;
		case OutfitModStat.OutfitModType.Speed:
			this.targetNumVarStatList.Add(p.movement.moveSpeedStat);
			return;
		case OutfitModStat.OutfitModType.Run:
			this.targetNumVarStatList.Add(p.runSpeedupStat);
			return;
		case OutfitModStat.OutfitModType.Evade:
			this.targetNumVarStatList.Add(p.health.evadeStat);
			return;
		case OutfitModStat.OutfitModType.Armor:
			this.targetNumVarStatList.Add(p.health.armorStat);
			return;
		case OutfitModStat.OutfitModType.Pride:
			this.targetNumVarStatList.Add(p.health.shieldStat);
			return;
		case OutfitModStat.OutfitModType.Fall:
			this.targetBoolVarStatList.Add(p.healthRegenStat);
			return;
		case OutfitModStat.OutfitModType.AllowUpgrade:
			this.targetBoolVarStatList.Add(p.outfitEnhanceAllowStat);
			return;
		case OutfitModStat.OutfitModType.HealAmount:
			this.targetNumVarStatList.Add(p.health.healModifierStat);
			return;
		case OutfitModStat.OutfitModType.HealCrit:
			this.targetNumVarStatList.Add(p.health.critHealModStat);
			return;
		case OutfitModStat.OutfitModType.Gold:
			this.targetNumVarStatList.Add(LootManager.globalGoldModifier);
			return;
		case OutfitModStat.OutfitModType.Platinum:
			this.targetNumVarStatList.Add(LootManager.globalPlatModifier);
			return;
		default:
			// Targets this field in every skill of the player's category that is not a status
			// effect. EnsureVarStatEntry runs first so the dictionary lookup finds the key.
			if (this.statDataFieldKey != string.Empty)
			{
				List<StatData> allStatData = StatManager.GetAllStatData("Skills", p.skillCategory);
				int count = allStatData.Count;
				for (int i = 0; i < count; i++)
				{
					if (!allStatData[i].GetValue<bool>("isStatusEffect", -1))
					{
						allStatData[i].EnsureVarStatEntry(this.statDataFieldKey);
						this.targetNumVarStatList.Add(allStatData[i].numVarStatDict[this.statDataFieldKey]);
					}
				}
			}
			return;
		}
	}

	/// <summary>
	/// A null player does nothing. isIncrease is recomputed here because leveling may have moved
	/// the values since construction.
	/// </summary>
	public virtual void SetModStatus(Player givenPlayer, bool givenStatus, bool allowUpdate = true)
	{
		if (givenPlayer == null)
		{
			return;
		}
		this.isIncrease = (this.addModifier.modValue + this.multiModifier.modValue > 0f);
		this.SetTargetVarStatList(givenPlayer);
		if (this.targetNumVarStatList != null && this.targetNumVarStatList.Count > 0)
		{
			int count = this.targetNumVarStatList.Count;
			if (givenStatus)
			{
				for (int i = 0; i < count; i++)
				{
					NumVarStat numVarStat = this.targetNumVarStatList[i];
					if (this.hasAddValue)
					{
						numVarStat.AddMod(this.addModifier);
					}
					if (this.hasMultiValue)
					{
						numVarStat.AddMod(this.multiModifier);
					}
					if (this.hasOverrideValue)
					{
						numVarStat.AddMod(this.overrideModifier);
					}
					// Health's current value is set to its modified value after each change when
					// allowUpdate is true.
					if (this.updateValue && allowUpdate)
					{
						numVarStat.CurrentValue = (numVarStat.ModifiedValue);
					}
				}
			}
			else
			{
				for (int j = 0; j < count; j++)
				{
					NumVarStat numVarStat2 = this.targetNumVarStatList[j];
					if (this.hasAddValue)
					{
						// Removal is by ID, so it still matches after leveling has changed the
						// modifier's value.
						numVarStat2.RemoveMod(this.addModifier.ID);
					}
					if (this.hasMultiValue)
					{
						numVarStat2.RemoveMod(this.multiModifier.ID);
					}
					if (this.hasOverrideValue)
					{
						numVarStat2.RemoveMod(this.overrideModifier.ID);
					}
					if (this.updateValue && allowUpdate)
					{
						numVarStat2.CurrentValue = (numVarStat2.ModifiedValue);
					}
				}
			}
		}
		if (this.targetBoolVarStatList != null && this.targetBoolVarStatList.Count > 0)
		{
			int count2 = this.targetBoolVarStatList.Count;
			for (int k = 0; k < count2; k++)
			{
				// The bool modifier is applied or lifted according to givenStatus, whatever its
				// own value is.
				this.targetBoolVarStatList[k].Modify(this.boolModifier, givenStatus);
			}
		}
	}

	/// <summary>
	/// Platinum shows its floored additive value, so 1 shows as + 1. Gold shows its multiplicative
	/// value with a plus sign. Pride, Fall and None show fixed text, and AllowUpgrade shows
	/// nothing.
	/// </summary>
	public virtual string GetDescription(bool addExtra = false)
	{
		switch (this.modType)
		{
		case OutfitModStat.OutfitModType.Platinum:
			return TextManager.GetUIText("wardrobeUI-platinum") + (!addExtra ? string.Empty : (" <color=#009999>( </color><color=#00dddd> + " + Mathf.FloorToInt(this.addModifier.modValue) + " </color><color=#009999> )</color>"));
		case OutfitModStat.OutfitModType.Gold:
			return TextManager.GetUIText("wardrobeUI-gold") + (!addExtra ? string.Empty : (" <color=#009999>( </color><color=#00dddd>" + Globals.PercentToStr(this.multiModifier, "+") + "</color><color=#009999> )</color>"));
		case OutfitModStat.OutfitModType.Pride:
			return TextManager.GetUIText("wardrobeUI-statPride");
		case OutfitModStat.OutfitModType.Fall:
			return TextManager.GetUIText("wardrobeUI-statFall");
		case OutfitModStat.OutfitModType.None:
			return TextManager.GetUIText("wardrobeUI-statNone");
		case OutfitModStat.OutfitModType.AllowUpgrade:
			return string.Empty;
		default:
			// Shows the increase or decrease text, then the stat's text. With addExtra, the
			// bracket shows the additive value if set, else the multiplicative, else the override
			// as an integer. For example, Fall's Health override of 100 has no additive or
			// multiplicative value, so isIncrease is false, the decrease text is used and the
			// bracket shows 100.
			return ((!this.isIncrease) ? TextManager.GetUIText("wardrobeUI-decreaseStat") : TextManager.GetUIText("wardrobeUI-increaseStat")) + TextManager.GetUIText(this.statDescription) + ((!addExtra) ? string.Empty : (" <color=#009999>( </color><color=#00dddd>" + ((!this.hasAddValue) ? ((!this.hasMultiValue) ? ((!this.hasOverrideValue) ? string.Empty : ((int)this.overrideModifier.modValue).ToString()) : Globals.PercentToStr(this.multiModifier, (!this.isIncrease) ? "-" : "+")) : Globals.PercentToStr(this.addModifier, (!this.isIncrease) ? "-" : "+")) + "</color><color=#009999> )</color>"));
		}
	}
}
