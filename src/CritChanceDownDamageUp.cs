/*
 * Three stat items that push fixed mods into StatManager for the parent's skill category on
 * Activate and pull them out on Deactivate. The cursed variant trades -0.25 additive crit chance
 * for +1.0 additive crit damage, passing both mods in one dictionary keyed by stat name. The other
 * two add 0.08 crit chance or 0.5 crit damage.
 */
using System.Collections.Generic;

public class CritChanceDownDamageUp : Item
{
	public static string staticID = "CritChanceDownDamageUp";

	private Dictionary<string, NumVarStatMod> modDict;
	
	public CritChanceDownDamageUp()
	{
		ID = staticID;
		category = Item.Category.Offense;
		isCursed = true;
		
		modDict = new Dictionary<string, NumVarStatMod>()
		{
			{ StatData.critChStr, new NumVarStatMod( ID, -0.25f, 10, VarStatModType.Additive ) },
			{ StatData.critDmgStr, new NumVarStatMod( ID, 1.0f, 10, VarStatModType.Additive ) },
		};
	}
	
	/// <summary>
	/// The shown percentages are literals and are not read from modDict, so they must be edited
	/// alongside the mod values.
	/// </summary>
	protected override string ExtraInfo { get { return PercentToStr( 1.0f, "+" ) + " | " + PercentToStr( 0.25f, "-" ); } }

	public override void Activate()
	{
		SetModStatus( true );
	}
	
	public override void Deactivate()
	{
		SetModStatus( false );
	}
	
	/// <summary>
	/// Virtual, so a subclass can change which stats are modified.
	/// </summary>
	public virtual void SetModStatus( bool givenStatus )
	{
		StatManager.ModifyAllStatData( modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus );
	}
}

public class CritChanceUp : Item
{
	public static string staticID = "CritChanceUp";

	/// <summary>
	/// Protected, so a subclass can reuse or adjust the crit mod.
	/// </summary>
	protected NumVarStatMod critMod;
	
	public CritChanceUp()
	{
		ID = staticID;
		category = Item.Category.Offense;
		
		critMod = new NumVarStatMod( ID, 0.08f, 10, VarStatModType.Additive );
	}
	
	protected override string ExtraInfo { get { return PercentToStr( critMod, "+" ); } }

	public override void Activate()
	{
		SetModStatus( true );
	}
	
	public override void Deactivate()
	{
		SetModStatus( false );
	}
	
	public virtual void SetModStatus( bool givenStatus )
	{
		StatManager.ModifyAllStatData( critMod, parentSkillCategory, StatData.critChStr, IgnoreStatusConditional, givenStatus );
	}
}

public class CritDamageUp : Item
{
	public static string staticID = "CritDamageUp";

	private NumVarStatMod critDmgMod;
	
	public CritDamageUp()
	{
		ID = staticID;
		category = Item.Category.Offense;
		
		critDmgMod = new NumVarStatMod( ID, 0.5f, 10, VarStatModType.Additive );
	}
	
	protected override string ExtraInfo { get { return PercentToStr( critDmgMod, "+" ); } }

	public override void Activate()
	{
		SetModStatus( true );
	}
	
	public override void Deactivate()
	{
		SetModStatus( false );
	}
	
	private void SetModStatus( bool givenStatus )
	{
		StatManager.ModifyAllStatData( critDmgMod, parentSkillCategory, "criticalDamageModifier", IgnoreStatusConditional, givenStatus );
	}
}
