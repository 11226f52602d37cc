/*
 * Cursed relic that gives a damage burst after each level load and a penalty afterwards. A load
 * into a game scene that is not a boss level starts a coroutine on the player. That coroutine
 * applies the +0.5 mod while a stopwatch runs, then swaps to the -0.25 mod once the stopwatch
 * stops. Menus, boss levels and deactivation strip both mods. buffActivated and the stopwatch's
 * running flag together drive ExtraInfo and decide whether the penalty goes on.
 */
using System.Collections;
using UnityEngine;

public class DamageOnStageLoad : Item {
	public static string staticID = "DamageOnStageLoad";
	
	private ChaosQuickStopwatch dmgStopwatch;
	private NumVarStatMod dmgUpMod, dmgDownMod;
	
	private bool buffActivated;
	
	public DamageOnStageLoad () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;
		
		dmgStopwatch = new ChaosQuickStopwatch(60);
		
		// The suffixes give the up and down mods separate IDs.
		dmgUpMod = new NumVarStatMod(ID+"Up", 0.50f, 10, VarStatModType.Multiplicative);
		dmgDownMod = new NumVarStatMod(ID+"Down", -0.25f, 10, VarStatModType.Multiplicative);
	}
	
	protected override string ExtraInfo {
		get {
			return buffActivated ? (dmgStopwatch.IsRunning ? PercentToStr(dmgUpMod, "+") : PercentToStr(dmgDownMod, "-")) : string.Empty;
		}
	}

	public override void Activate () {
		SetEventHandlers(true);
	}
	public override void Deactivate () {
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers (bool givenStatus) {
		if (!SetParentAsPlayer()) {
			return;
		}
		
		GameController.loadingScreen.loadCompleteEventHandlers -= OnLevelLoaded;
		
		if (givenStatus) {
			GameController.loadingScreen.loadCompleteEventHandlers += OnLevelLoaded;
			
			// Runs once immediately so the relic reacts to the current level, not only to the next
			// load.
			OnLevelLoaded();
		}
		else {
			buffActivated = false;
			dmgStopwatch.IsRunning = false;
			SetModStatus(false, false);
			RemoveFromItemBar();
		}
	}
	
	private void OnLevelLoaded () {
		if (parentPlayer == null) {
			return;
		}
		
		string levelName = Application.loadedLevelName;
		
		if (!Globals.InGameScene(levelName) || levelName.EndsWith("BossLevel")) {
			buffActivated = false;
			dmgStopwatch.IsRunning = false;

			SetModStatus(false, false);
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
			return;
		}
		
		buffActivated = true;
		
		UpdateItemBar(ItemStatusBar.ItemState.Active);
		
		parentPlayer.StartCoroutine(BuffDamage());
	}
	
	private void SetModStatus (bool givenUp, bool givenDown) {
		StatManager.ModifyAllStatData(dmgUpMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenUp);
		StatManager.ModifyAllStatData(dmgDownMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenDown);
	}
	
	private IEnumerator BuffDamage () {
		// While a countdown is already running, this call only sets IsRunning and ends, leaving
		// the running coroutine in charge of the mods.
		if (dmgStopwatch.IsRunning) {
			dmgStopwatch.IsRunning = true;
			yield break;
		}

		SetModStatus(true, false);
		
		dmgStopwatch.IsRunning = true;
		
		while (dmgStopwatch.IsRunning) {
			yield return null;
		}
		
		// A removed relic has already taken both mods off, and its owner links are cleared.
		if (parentPlayer == null) {
			yield break;
		}
		
		// The penalty is added only if the level still counts as buffed; a boss or menu load
		// during the countdown leaves it off.
		SetModStatus(false, buffActivated);

		UpdateItemBar(ItemStatusBar.ItemState.Ready);
	}
}
