/*
 * While the holding player's overdrive is ready, damage in the parent's skill category and
 * movement speed both get a 20% multiplicative boost, and the active overdrive decay rate carries
 * a -0.3 mod for as long as the item is held. One buffMod drives both stats: each overdrive event
 * switches its value between statInc and zero, so the damage mod stays registered and only its
 * value changes.
 */
using UnityEngine;

public class BuffWithOverdrive : Item
{
	private static float statInc = 0.2f;
	
	private NumVarStatMod buffMod;
	private NumVarStatMod odDecayMod;
	
	public static string staticID = "BuffWithOverdrive";
	
	public BuffWithOverdrive()
	{
		ID = staticID;
		category = Item.Category.Offense;
	
		buffMod = new NumVarStatMod( ID, 0.0f, 10, VarStatModType.Multiplicative );
		odDecayMod = new NumVarStatMod( ID, -0.3f, 5, VarStatModType.Multiplicative );
	}

	protected override string ExtraInfo { get { return PercentToStr( statInc, "+" ); } }
	
	public override void Activate()
	{
		SetEventHandlers( true );
	}
	
	public override void Deactivate()
	{
		SetEventHandlers( false );
	}

	private void SetEventHandlers( bool givenStatus )
	{
		if( !SetParentAsPlayer() )
			return;
		
		StatManager.ModifyAllStatData( buffMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus );
		parentPlayer.overdriveActiveDecayRate.Modify( odDecayMod, givenStatus );
		
		//Call manually to set initial state.
		OnOverdriveEvent( givenStatus && parentPlayer.overdriveReady );
		
		// Removing before adding keeps a repeated Activate from subscribing twice.
		parentPlayer.overdriveEventHandlers -= OnOverdriveEvent;
		
		if( givenStatus )
			parentPlayer.overdriveEventHandlers += OnOverdriveEvent;
		else
			RemoveFromItemBar();
	}

	private void OnOverdriveEvent( bool ready, bool timedOut = false )
	{
		UpdateMod( ready );
		UpdateItemBar( ready ? ItemStatusBar.ItemState.Active : ItemStatusBar.ItemState.Disabled );
	}

	private void UpdateMod( bool givenStatus )
	{
		if( parentPlayer == null )
			return;

		buffMod.modValue = givenStatus ? statInc : 0.0f;
		parentPlayer.movement.moveSpeedStat.Modify( buffMod, givenStatus );
	}
}
