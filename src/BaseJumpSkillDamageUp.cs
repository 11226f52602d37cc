/*
 * Headgear item that stacks damage on jump skills. Each jump skill entered raises a multiplicative
 * damage mod by 0.15, up to a cap of 1, and attaches it to that skill's data until the skill
 * exits. A five-second stopwatch, refreshed by each jump, resets the stack when it runs out. The
 * item bar shows Active while the player has a jump skill or while the timer runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

public class BaseJumpSkillDamageUp : HeadgearItem
{
	public BaseJumpSkillDamageUp()
	{
		ID = staticID;
		category = Category.Offense;
		// The bunny ears prefab is loaded once into a static and shared by every instance.
		if(maskPrefab == null){maskPrefab = ChaosBundle.Get("Assets/Prefabs/Headgear/BunnyEars.prefab");}
		headgearPrefab = maskPrefab;
		jumpStopwatch = new ChaosQuickStopwatch(5f);
		damageMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(damageMod, "+");}}

	public static string staticID = "BaseJumpSkillDamageUp";
	private static float damageInc = 0.15f;

	private static GameObject maskPrefab;

	private int jumpCounter;
	private ChaosQuickStopwatch jumpStopwatch;
	private NumVarStatMod damageMod;
	private bool modApplied;


	public override void Activate()
	{
		base.Activate();
		jumpCounter = 0;
		SetModStatus(true);
		CheckActivatePowerup();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		SetModStatus(false);
		RemoveFromItemBar();
	}

	private void SetModStatus(bool givenStatus)
	{
		if(SetParentAsPlayer() == false){return;}
		// Handlers are always removed first, so repeated activation never doubles them.
		parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
		parentPlayer.skillExitEventHandlers -= OnSkillExit;
		parentPlayer.assignSkillSlotEventHandlers -= CheckActivatePowerup;
		if(givenStatus)
		{
			parentPlayer.skillEnterEventHandlers += OnSkillEnter;
			parentPlayer.skillExitEventHandlers += OnSkillExit;
			parentPlayer.assignSkillSlotEventHandlers += CheckActivatePowerup;
		}
	}

	/// <summary>
	/// Default arguments let this serve both as the slot-assignment handler and as a plain call.
	/// </summary>
	private void CheckActivatePowerup(Player.SkillState newSkill = null, int skillSlotNum = 0)
	{
		UpdateItemBar(parentPlayer != null && parentPlayer.HasSkillType(IsJumpSkill) ? ItemStatusBar.ItemState.Active : ItemStatusBar.ItemState.Disabled);
	}

	private void OnSkillEnter(Player.SkillState givenSkill)
	{
		if(givenSkill == null || givenSkill.isJumpSkill == false){return;}
		// modApplied lets OnSkillExit remove the mod only after an entry that added it.
		modApplied = true;
		jumpCounter++;
		// Seven jumps give 7 * 0.15 = 1.05, which is capped to 1.
		damageMod.modValue = Mathf.Min(1, (jumpCounter) * damageInc);
		givenSkill.skillData.AddMod(StatData.damageStr, damageMod);
		HandleJumpCD();
	}

	private void OnSkillExit(Player.SkillState givenSkill)
	{
		if(modApplied == false || givenSkill == null){return;}
		modApplied = false;
		givenSkill.skillData.RemoveMod(StatData.damageStr, damageMod.ID);
	}

	private void HandleJumpCD()
	{
		// A running timer is refreshed instead of starting a second coroutine.
		if(jumpStopwatch.IsRunning)
		{
			jumpStopwatch.Refresh();
		}
		else
		{
			parentPlayer.StartCoroutine(HandleJumpTimer());
		}
	}

	private IEnumerator HandleJumpTimer()
	{
		UpdateItemBar(ItemStatusBar.ItemState.Active);
		jumpStopwatch.IsRunning = true;
		while(jumpStopwatch.IsRunning){yield return Globals.waitForOne;}
		// Once the stopwatch stops, the stack returns to zero and the bar falls back to the
		// jump-skill check.
		jumpCounter = 0;
		damageMod.modValue = 0;
		CheckActivatePowerup();
	}
}
