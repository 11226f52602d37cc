/*
 * Sets the parent's damage-cap stat through an override mod whose value is 10% of the health
 * stat's modified value, truncated to an integer. A listener on the health stat recomputes the mod
 * whenever that stat changes.
 */
using UnityEngine;

public class CapDamageItem : Item
{
	public static string staticID = "CapDamageItem";
	
	private NumVarStatMod capDamageMod;
	
	private float healthPercentCap = 0.1f;
	
	public CapDamageItem()
	{
		ID = staticID;
		category = Category.Defense;
		
		VarStatModType overrideModType = VarStatModType.Override;
		capDamageMod = new NumVarStatMod( ID, -1.0f, 10, overrideModType);
	}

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

		ApplyMod( givenStatus );
		
		parentEntity.health.healthStat.statChangedEventHandlers -= OnHealthChange;

		if( givenStatus )
			parentEntity.health.healthStat.statChangedEventHandlers += OnHealthChange;
	}

	private void OnHealthChange()
	{
		if( parentEntity != null )
			ApplyMod( true );
	}

	private void ApplyMod( bool givenStatus )
	{
		if( givenStatus )
		{
			// Example: a modified value of 255 gives (int)25.5 = 25.
			capDamageMod.modValue = (int)( healthPercentCap * parentEntity.health.healthStat.ModifiedValue );
		}
	
		parentEntity.health.damageCapStat.Modify( capDamageMod, givenStatus );
	}
}
