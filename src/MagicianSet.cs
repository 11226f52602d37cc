/*
 * Combined hat-and-wand item built on MagicianHat. It raises empowerChance to 0.3, always empowers
 * ultimates, adds a 0.2 multiplicative damage modifier to the owner's skill category and overrides
 * the outfit palette while held. Activation plays the full effect with doves; deactivation plays
 * only the hat's sparkle.
 */
using System;
using UnityEngine;

public class MagicianSet : MagicianHat
{
	public static new string staticID = "MagicianSet";

	NumVarStatMod damageMod;
	NumVarStatMod outfitPaletteMod;
	Vector2 effectOffset = new Vector2(0.5f, 0f);

	public MagicianSet()
	{
		ID = staticID;
		category = Item.Category.Offense;

		combineOnly = true;
		parentCombineID = String.Empty;
		empowerChance = 0.3f;

		// The base constructor has already built boolMod under the hat's ID, which was set first.
		// This rebuilds it under the set's ID.
		boolMod = new BoolVarStatMod(ID, true, 40);

		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
		outfitPaletteMod = new NumVarStatMod(ID, 13f, 3, VarStatModType.Override);
	}

	protected override string ExtraInfo
		=> PercentToStr(damageMod, String.Empty) + " | " + PercentToStr(empowerChance, String.Empty);

	public override void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer())
		{
			return;
		}

		// The base method re-registers the skill handlers. Its merge branch is skipped because ID
		// is the set's.
		base.SetModStatus(givenStatus);

		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);

		parentPlayer.SetPlayerOutfitColor(outfitPaletteMod, givenStatus);

		if (givenStatus)
		{
			SpawnEffect();
		}
		else
		{
			base.SpawnEffect();
		}
	}

	public override bool CheckForActivation(Player.SkillState givenSkill)
	{
		// Ultimates skip the chance roll and the basic and dash checks.
		if (givenSkill.isUltimate)
		{
			return true;
		}

		return base.CheckForActivation(givenSkill);
	}

	public override void SpawnEffect()
	{
		base.SpawnEffect();

		SoundManager.PlayAudioWithDistance("MagicianDove");

		// Two doves appear 0.5 units to the left and right of the position stored by
		// base.SpawnEffect.
		UnityEngine.Object.Instantiate(Dove.Prefab, effectPosition + effectOffset, Quaternion.identity);
		UnityEngine.Object.Instantiate(Dove.Prefab, effectPosition - effectOffset, Quaternion.identity);
	}
}
