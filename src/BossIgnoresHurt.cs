/*
 * Cursed item: while a player holds it, cooldowns in the parent's skill category get a -66%
 * multiplicative mod, and every boss or mini-boss that spawns afterwards has its ignore-hurt stat
 * forced on through hurtMod. The spawn handlers sit on static global events, so they fire for any
 * boss spawn while the item is held.
 */
using UnityEngine;

public class BossIgnoresHurt : Item
{
	private BoolVarStatMod hurtMod;
	private NumVarStatMod cdMod;


	public static string staticID = "BossIgnoresHurt";
	
	public BossIgnoresHurt()
	{
		ID = staticID;
		category = Item.Category.Misc;
		isCursed = true;

		hurtMod = new BoolVarStatMod( ID, true, 1 );
		cdMod = new NumVarStatMod( ID, -0.66f, 10, VarStatModType.Multiplicative );
	}

	protected override string ExtraInfo { get { return PercentToStr( cdMod, "-" ); } }
	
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

		StatManager.ModifyAllStatData( cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, givenStatus );

		// Unsubscribing first keeps a repeated Activate from registering the handlers twice; on
		// deactivate it is the only step taken.
		MiniBoss.globalMiniBossSpawnEventHandlers -= OnMiniBossSpawn;
		Boss.globalBossSpawnEventHandlers -= OnBossSpawn;

		if( givenStatus )
		{
			Boss.globalBossSpawnEventHandlers += OnBossSpawn;
			MiniBoss.globalMiniBossSpawnEventHandlers += OnMiniBossSpawn;
		}
	}

	private void OnBossSpawn( Boss boss )
	{
		if( boss == null || boss.health == null )
			return;
			
		boss.health.ignoreHurtVarStat.Modify( hurtMod );
	}

	private void OnMiniBossSpawn( MiniBoss boss )
	{
		if( boss == null || boss.health == null )
			return;
			
		boss.health.ignoreHurtVarStat.Modify( hurtMod );
	}
}
