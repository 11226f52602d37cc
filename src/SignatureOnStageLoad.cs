/*
 * Cursed item that fills overdrive progress on every completed stage load. In exchange, a -0.35
 * multiplicative mod applies both to the overdrive progress field of non-status stat data and to
 * the player's active overdrive decay rate. Activation applies the mods, subscribes to the loading
 * screen's completion event and grants the fill at once. Deactivation removes both the mods and
 * the subscription.
 */
using UnityEngine;

public class SignatureOnStageLoad : Item {

	public static string staticID = "SignatureOnStageLoad";

	private NumVarStatMod odStatMod;

	public SignatureOnStageLoad()
	{
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
		odStatMod = new NumVarStatMod(ID, -0.35f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(odStatMod, "-"); } }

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
		if(!SetParentAsPlayer()) { return; }
		StatManager.ModifyAllStatData(odStatMod, parentSkillCategory, StatData.odProgStr, IgnoreStatusConditional, givenStatus);
		parentPlayer.overdriveActiveDecayRate.Modify(odStatMod, givenStatus);
		// Unsubscribing first leaves one handler after repeated activation.
		GameController.loadingScreen.loadCompleteEventHandlers -= OnLevelLoaded;
		if(givenStatus)
		{
			GameController.loadingScreen.loadCompleteEventHandlers += OnLevelLoaded;
			OnLevelLoaded();
		}
	}

	private void OnLevelLoaded()
	{
		// Skipped outside a game scene, so loads of other scenes grant nothing.
		if(parentPlayer != null && Globals.InGameScene())
		{
			parentPlayer.OverdriveProgress += 999;
		}
	}
}
