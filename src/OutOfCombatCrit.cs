/*
 * When the owner player enters a skill that is not basic, dash or ultimate while the cooldown
 * stopwatch is idle, the item starts the cooldown and puts critMod on that skill's crit chance.
 * Both steps run as coroutines on the player. The mod stays until the active stopwatch has stopped
 * and the player has left that skill's state. The item bar reads Active when the item is ready and
 * Disabled during cooldown, and it is removed when the item is not held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OutOfCombatCrit : Item
{
	#region Constructor
	public OutOfCombatCrit()
	{
		ID = staticID;
		category = Item.Category.Offense;

		// The mod is keyed by ID, which is what RemoveMod later uses to take it off again.
		critMod = new NumVarStatMod(ID, 1f, 10, VarStatModType.Override);
	}
	#endregion

	#region Data
	public static string staticID = "OutOfCombatCrit";

	private NumVarStatMod critMod;
	private bool itemHeld = false;
	#endregion

	#region Control Methods

	private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(7f);
	private ChaosQuickStopwatch activeStopwatch = new ChaosQuickStopwatch(2.5f);

	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		if (!SetParentAsPlayer())
		{
			return;
		}

		// itemHeld is set before the bar refresh, so deactivation removes the bar entry.
		itemHeld = givenStatus;
		SetItemBarStatus();

		parentPlayer.skillEnterEventHandlers -= OnSkillUse;
		if (givenStatus)
		{
			parentPlayer.skillEnterEventHandlers += OnSkillUse;
		}
	}

	private void OnSkillUse(Player.SkillState givenSkill)
	{
		if (parentPlayer == null || givenSkill == null || givenSkill.isBasic ||
			givenSkill.isDash || givenSkill.isUltimate)
		{
			return;
		}

		// A skill used during cooldown gets no crit mod; the bar is only refreshed.
		if(cdStopwatch.IsRunning)
		{
			cdStopwatch.IsRunning = true;
			SetItemBarStatus();
		}
		else
		{
			parentPlayer.StartCoroutine(StartCooldownTimer());
			parentPlayer.StartCoroutine(IncreaseCrit(givenSkill));
		}
	}

	private void SetItemBarStatus()
	{
		if(!itemHeld)
		{
			RemoveFromItemBar();
		}
		else if (cdStopwatch.IsRunning)
		{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
	}

	private IEnumerator IncreaseCrit(Player.SkillState givenSkill)
	{
		string givenID = "";
		bool isInState = true;
		if (givenSkill != null && givenSkill.skillData != null)
		{
			givenID = givenSkill.skillID;
			givenSkill.skillData.AddMod(StatData.critChStr, critMod);
		}

		activeStopwatch.IsRunning = true;

		// The loop ends only once the stopwatch has stopped and the player is out of the skill's
		// state. isInState is rechecked only while it is true, so leaving the state and entering
		// it again does not extend the mod.
		while (activeStopwatch.IsRunning || isInState)
		{
			if(isInState)
			{
				isInState = parentPlayer != null && parentPlayer.fsm.currentStateName == givenID;
			}
			yield return null;
		}

		if (givenSkill != null && givenSkill.skillData != null)
		{
			givenSkill.skillData.RemoveMod(StatData.critChStr, ID);
		}
	}

	/// <summary>
	/// The bar shows Disabled when the cooldown starts and is refreshed once the stopwatch stops,
	/// going back to Active if the item is still held.
	/// </summary>
	private IEnumerator StartCooldownTimer()
	{
		cdStopwatch.IsRunning = true;
		SetItemBarStatus();
		while(cdStopwatch.IsRunning)
		{
			yield return null;
		}
		SetItemBarStatus();
	}
	#endregion
}
