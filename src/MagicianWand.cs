/*
 * Cursed half of the magician set. While held, it adds a 0.2 multiplicative damage modifier to
 * skills and a -0.3 animation speed modifier. If the hat is already held on activation, both
 * pieces are swapped for MagicianSet, mirroring the hat's logic, so whichever piece arrives second
 * triggers the merge.
 */
using UnityEngine;

public class MagicianWand : Item
{
	public static string staticID = "MagicianWand";

	NumVarStatMod damageMod;
	NumVarStatMod animSpeedMod;

	public MagicianWand()
	{
		ID = staticID;
		category = Item.Category.Offense;
		parentCombineID = MagicianSet.staticID;

		isCursed = true;

		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
		animSpeedMod = new NumVarStatMod(ID, -0.3f);
	}

	protected override string ExtraInfo => PercentToStr(damageMod, "+");

	public override void Activate() => SetModStatus(true);

	public override void Deactivate() => SetModStatus(false);

	private void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer())
		{
			return;
		}

		if ((givenStatus) && (parentPlayer.inventory.ContainsItem(MagicianHat.staticID)))
		{
			parentPlayer.inventory.AddItem(MagicianSet.staticID, false, true);
			parentPlayer.inventory.RemoveItem(MagicianHat.staticID, true, false);
			parentPlayer.inventory.RemoveItem(staticID, true, false);
		}
		else
		{
			// The damage modifier is still applied when there is no animation speed handler.
			if ((parentEntity != null) && (parentEntity.animSpeedHandler != null))
			{
				parentEntity.animSpeedHandler.Modify(animSpeedMod, givenStatus);
			}
			StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
		}
	}
}
