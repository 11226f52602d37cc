/// <summary>
/// For a player owner, applies a 0.25 multiplicative damage mod to every basic skill while active
/// and removes it on deactivation; ExtraInfo shows it as a plus percentage.
/// </summary>
public class BasicDamageUp : Item
{
	public BasicDamageUp()
	{
		ID = staticID;
		category = Category.Offense;
		damageMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(damageMod, "+");}}
	
	public static string staticID = "BasicDamageUp";

	private NumVarStatMod damageMod;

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
		if(SetParentAsPlayer())
		{
			Player.ModifySkills(damageMod, parentPlayer, StatData.damageStr, Item.IsBasicSkill, givenStatus);
		}
	}
}
