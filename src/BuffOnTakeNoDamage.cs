/*
 * After the holding player goes 10 seconds without taking damage, movement speed rises 25% and
 * damage in the parent's skill category rises 15% until the next hit. Activate subscribes to
 * actual-damage events and starts a coroutine on the player that polls each frame, applying the
 * mods once the stopwatch reports it is no longer running. Each hit strips the mods and restarts
 * the wait.
 */
using UnityEngine;
using System.Collections;

public class BuffOnTakeNoDamage : Item
{
	public static string staticID = "BuffOnTakeNoDamage";
	
	protected float moveSpeedIncrease = 0.25f;
	protected float damageIncrease = 0.15f;
	private float noDamageThreshold = 10.0f;
	
	//Runtime.
	protected NumVarStatMod moveSpeedMod;
	protected NumVarStatMod damageUpMod;
	/// <summary>
	/// activated keeps the coroutine loop alive; buffActive makes sure the mods are applied only
	/// once per stretch without damage.
	/// </summary>
	private bool activated = false;
	private bool buffActive = false;
	private ChaosQuickStopwatch noDamageTimer;

	public BuffOnTakeNoDamage()
	{
		category = Item.Category.Offense;
		ID = staticID;

		moveSpeedMod = new NumVarStatMod( ID, moveSpeedIncrease, 10, VarStatModType.Multiplicative );
		damageUpMod = new NumVarStatMod( ID, damageIncrease, 10, VarStatModType.Multiplicative );

		noDamageTimer = new ChaosQuickStopwatch( noDamageThreshold );
	}

	public override void Activate()
	{
		SetParentAsPlayer();

		if( parentPlayer == null )
			return;

		activated = true;
        parentPlayer.health.takeDamageActualHandlers += OnTakeDamage;

		noDamageTimer.IsRunning = true;
		parentPlayer.StartCoroutine( CheckNoDamageTime() );

		UpdateItemBar( ItemStatusBar.ItemState.Disabled );
	}
	
	public override void Deactivate()
	{
		if( parentPlayer == null )
			return;

		activated = false;
		buffActive = false;
		ApplyMods( false );
		
		parentPlayer.health.takeDamageActualHandlers -= OnTakeDamage;

		noDamageTimer.IsRunning = false;
		parentPlayer.StopCoroutine( CheckNoDamageTime() );

		RemoveFromItemBar();
	}

	public void OnTakeDamage( AttackInfo givenAtkInfo, Entity attackEntity = null )
	{
		buffActive = false;
		ApplyMods( false );

		// If the stopwatch had stopped it is started again; otherwise Refresh is called on the
		// running one, so any hit sends the item back into waiting.
		if( !noDamageTimer.IsRunning )
			noDamageTimer.IsRunning = true;
		else
			noDamageTimer.Refresh();

		UpdateItemBar( ItemStatusBar.ItemState.Disabled );
	}

	public void ApplyMods( bool enable = true )
	{
		if( !enable )
		{
			UpdateItemBar( ItemStatusBar.ItemState.Disabled );

			parentPlayer.movement.moveSpeedStat.RemoveMod( moveSpeedMod.ID );
			StatManager.ModifyAllStatData( damageUpMod, parentSkillCategory, "damage", IgnoreStatusConditional, false );
		}
		else
		{
			UpdateItemBar( ItemStatusBar.ItemState.Active );

			parentPlayer.movement.moveSpeedStat.AddMod( moveSpeedMod );
			StatManager.ModifyAllStatData( damageUpMod, parentSkillCategory, "damage", IgnoreStatusConditional );
		}
	}

	private IEnumerator CheckNoDamageTime()
	{
		while( activated )
		{
			if( !buffActive && !noDamageTimer.IsRunning )
			{
				ApplyMods( true );
				buffActive = true;
			}

			yield return null;
		}
	}
}
