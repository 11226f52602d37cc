/*
 * Headgear item that shows a mask prefab and, after the parent evades, sets critical hit chance in
 * the parent's skill category to 1 through an override mod for 3 seconds. The evade handler starts
 * a coroutine that applies the mod, starts the stopwatch and polls it each frame until it stops,
 * then removes the mod and returns the item bar to Ready. An evade during the buff only touches
 * the running stopwatch and does not start a second coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CritAfterEvade : HeadgearItem
{
	/// <summary>
	/// Static, so the bundle lookup runs once and every instance shares the loaded prefab.
	/// </summary>
	private static GameObject maskPrefab;

	public static string staticID = "CritAfterEvade";
	
	private NumVarStatMod critMod;

	private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch( 3.0f );

	public CritAfterEvade()
	{
		ID = staticID;
		category = Item.Category.Offense;

		if( maskPrefab == null )
			maskPrefab = ChaosBundle.Get( "Assets/Prefabs/Headgear/KitsuneMask.prefab" );

		headgearPrefab = maskPrefab;
		critMod = new NumVarStatMod( ID, 1.0f, 10, VarStatModType.Override );
	}
	
	public override void Activate()
	{
		base.Activate();
		SetEventHandlers( true );
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
		SetEventHandlers( false );
	}

	private void SetEventHandlers( bool givenStatus )
	{
		if( parentEntity == null )
			return;
		
		if( givenStatus )
			UpdateItemBar( ItemStatusBar.ItemState.Ready );
		else
			RemoveFromItemBar();
		
		parentEntity.health.evadeEventHandlers -= OnEvadeEvent;
		
		if( givenStatus )
			parentEntity.health.evadeEventHandlers += OnEvadeEvent;
	}

	private void OnEvadeEvent()
	{
		if( durationStopwatch.IsRunning )
			durationStopwatch.IsRunning = true;
		else if( parentEntity != null )
			parentEntity.StartCoroutine( StartCritBuff() );
	}

	private IEnumerator StartCritBuff()
	{
		if( durationStopwatch.IsRunning )
			yield break;

		UpdateItemBar( ItemStatusBar.ItemState.Active );
		SetModStatus( true );
		
		durationStopwatch.IsRunning = true;

		while( durationStopwatch.IsRunning )
			yield return null;

		//Triggered after 3 seconds...
		UpdateItemBar( ItemStatusBar.ItemState.Ready );
		SetModStatus( false );
	}

	private void SetModStatus( bool givenStatus )
	{
		StatManager.ModifyAllStatData( critMod, parentSkillCategory, "criticalHitChance", IgnoreStatusConditional, givenStatus );
	}
}
