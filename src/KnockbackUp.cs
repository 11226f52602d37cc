/// <summary>
/// Item whose Activate and Deactivate add or remove one late-multiplicative mod of -0.9 on
/// knockbackMultiplier through StatManager.ModifyAllStatData for the player's skill category,
/// filtered by IgnoreStatusConditional; nothing changes if SetParentAsPlayer fails.
/// </summary>
public class KnockbackUp : Item
{
	public KnockbackUp()
	{
		category = Item.Category.Misc;
		ID = staticID;
		kbMod = new NumVarStatMod(ID, kbValue, 10, VarStatModType.LateMultiplicative);
	}

	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	public virtual void SetModStatus(bool givenStatus)
	{
		if (SetParentAsPlayer())
		{
			StatManager.ModifyAllStatData(kbMod, parentSkillCategory, kbFieldStr, new StatManager.ModApplyConditional(IgnoreStatusConditional), givenStatus);
		}
	}

	public static string staticID = "KnockbackUp";

	private static string kbFieldStr = "knockbackMultiplier";

	private NumVarStatMod kbMod;
	private float kbValue = -0.9f;
}
