/*
 * Equipping the item raises by 12% the damage of non-status-effect attacks whose element is fire
 * or lightning, and lowers by 12% the damage of every other non-status attack in the parent's
 * skill category. Activate and Deactivate both go through SetModStatus, which hands each modifier
 * and its filter predicate to StatManager.
 */
using UnityEngine;

public class BlackWolfCoat : Item
{
	private NumVarStatMod dmgUpMod;
	private NumVarStatMod dmgDownMod;
	private string fireEleStr;
	private string lightEleStr;


	public static string staticID = "BlackWolfCoat";
	
	public BlackWolfCoat()
	{
		ID = staticID;
		category = Item.Category.Offense;
		
		dmgUpMod = new NumVarStatMod( ID, 0.12f, 10, VarStatModType.Multiplicative );
		dmgDownMod = new NumVarStatMod( ID, -0.12f, 10, VarStatModType.Multiplicative );

		// The element names are cached as strings because stat data holds the element under the
		// "elementType" key as a string, and both checks compare against it.
		fireEleStr = ElementType.Fire.ToString();
		lightEleStr = ElementType.Lightning.ToString();
	}

	protected override string ExtraInfo { get { return PercentToStr( dmgUpMod, "+" ) + " | " + PercentToStr( dmgDownMod, "-" ); } }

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
		if( parentEntity == null )
			return;

		StatManager.ModifyAllStatData( dmgUpMod, parentSkillCategory, "damage", DamageUpCheck, givenStatus );
		StatManager.ModifyAllStatData( dmgDownMod, parentSkillCategory, "damage", DamageDownCheck, givenStatus );
	}

	private bool DamageUpCheck( StatData givenSD )
	{
		return !givenSD.GetValue<bool>( "isStatusEffect" ) && ( givenSD.GetValue<string>( "elementType") == fireEleStr || givenSD.GetValue<string>( "elementType" ) == lightEleStr );
	}

	private bool DamageDownCheck( StatData givenSD )
	{
		return !givenSD.GetValue<bool>( "isStatusEffect" ) && !( givenSD.GetValue<string>( "elementType") == fireEleStr || givenSD.GetValue<string>( "elementType") == lightEleStr );
	}
}
