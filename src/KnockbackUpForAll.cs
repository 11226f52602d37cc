/// <summary>
/// Cursed item that on activation adds a multiplicative mod of 2 to knockbackMultiplier only on
/// skill stats whose value is above 0 and at most 40, so 25 qualifies while 0 and 50 do not.
/// Deactivate removes the mod by ID from every skill stat in the category, whether or not it was
/// added there.
/// </summary>
public class KnockbackUpForAll : Item
{
	public KnockbackUpForAll()
	{
		category = Item.Category.Misc;
		ID = staticID;
		knockbackUpMod = new NumVarStatMod(ID, knockbackIncrease, 10, VarStatModType.Multiplicative);
		isCursed = true;
	}

	public override void Activate()
	{
		System.Collections.Generic.List<StatData> skillStatDataList = StatManager.GetAllStatData("Skills", parentSkillCategory);
		foreach (StatData data in skillStatDataList)
		{
			if (data.GetValue<float>(kbFieldStr, -1) <= 40 && data.GetValue<float>(kbFieldStr, -1) > 0f)
			{
				data.AddMod(kbFieldStr, knockbackUpMod);
			}
		}
	}

	public override void Deactivate()
	{
		System.Collections.Generic.List<StatData> skillStatDataList = StatManager.GetAllStatData("Skills", parentSkillCategory);
		foreach (StatData data in skillStatDataList)
		{
			data.RemoveMod(kbFieldStr, knockbackUpMod.ID);
		}
	}

	public static string staticID = "KnockbackUpForAll";

	protected NumVarStatMod knockbackUpMod;
	protected float knockbackIncrease = 2f;

	private string kbFieldStr = "knockbackMultiplier";
}
