/*
 * While held by a player, sets the player's overdrive double stat to true through a bool mod. It
 * also applies a -0.5 multiplicative mod to the active overdrive decay rate, and a -0.25
 * multiplicative mod to overdriveProgressMultiplier on all stat data in the player's skill
 * category.
 */
using UnityEngine;

public class OverdriveDoubler : Item
{
	#region Constructor
	public OverdriveDoubler() : base()
	{
		ID = staticID;
		category = Item.Category.Offense;

		doublerMod = new BoolVarStatMod(ID, true, 10);
		// A multiplicative mod of -0.5 on decay, plus -0.25 on build, for example a multiplier of 1
		// becomes 0.75.
		odDecayMod = new NumVarStatMod(ID, -0.5f, 10, VarStatModType.Multiplicative);
		odBuildMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative);
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveDoubler";

	private BoolVarStatMod doublerMod;
    private NumVarStatMod odDecayMod;
    private NumVarStatMod odBuildMod;
    #endregion

    #region Control Methods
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
		if (!SetParentAsPlayer())
		{
			return;
		}

		parentPlayer.overdriveDoubleStat.Modify(doublerMod, givenStatus);
		parentPlayer.overdriveActiveDecayRate.Modify(odDecayMod, givenStatus);

		// The build mod goes through StatManager across the whole skill category, while the other
		// two mods act on the player's own stats.
		StatManager.ModifyAllStatData(odBuildMod, parentPlayer.skillCategory, "overdriveProgressMultiplier", 
			IgnoreStatusConditional, givenStatus);
    }
    #endregion
}
