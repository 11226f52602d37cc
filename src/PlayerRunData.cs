/*
 * Records one player's build at the start of a run and what it gained by the end. Init copies the
 * starting skill IDs, item and outfit from a Player, and End lists the skills and relics held at
 * the finish minus those starting ones. The constructor calls Reset first, so every field starts
 * blank before Init fills it.
 */
using System.Collections.Generic;

public class PlayerRunData {
	
	public int playerID=-1;
	public int winTokenCount;

	public bool pvpWon;

	public string startSpellBasic=string.Empty;
	public string startSpellDash=string.Empty;
	public string startSpellStandard=string.Empty;
	public string startSpellSignature=string.Empty;


	
	public string startItem=string.Empty;

	public string startOutfit=string.Empty;
	public bool outFitEnhanced;

	public List<string> endSpellList=new List<string>();
	public string endSpellStock=string.Empty;
	public List<string> endRelicList=new List<string>();

	/// <summary>
	/// Scratch holder reused by Init for each skill lookup. A result is copied only when it is not
	/// null, so a missing skill keeps the empty string set by Reset.
	/// </summary>
	Player.SkillState tempSkillState;

	public PlayerRunData(Player givenPlayer=null){
		Reset ();
		if (givenPlayer != null) {
			Init(givenPlayer);
		}
	}
	public void Reset(){
		
		playerID=-1;
		winTokenCount=0;
		startSpellBasic=string.Empty;
		startSpellDash=string.Empty;
		startSpellStandard=string.Empty;
		startSpellSignature=string.Empty;
		
		startItem=string.Empty;

		startOutfit=string.Empty;
		outFitEnhanced=false;

		endSpellList.Clear ();
		endSpellStock=string.Empty;
		endRelicList.Clear ();
		
	}
	public void Init(Player givenPlayer){

		playerID=givenPlayer.playerID;
		winTokenCount=0;

		tempSkillState = givenPlayer.GetBasicSkill ();
		if (tempSkillState != null) {
			startSpellBasic = tempSkillState.skillID;
		}

		tempSkillState = givenPlayer.GetDashSkill ();
		if (tempSkillState != null) {
			startSpellDash = tempSkillState.skillID;
		}

		tempSkillState = givenPlayer.GetAnyStandardSkill ();
		if (tempSkillState != null) {
			startSpellStandard = tempSkillState.skillID;
		}

		tempSkillState = givenPlayer.GetSignatureSkill ();
		if (tempSkillState != null) {
			startSpellSignature = tempSkillState.skillID;
		}
		
		// With no items held, the player's designated item ID is recorded in place of an inventory
		// entry.
		if (givenPlayer.inventory != null && givenPlayer.inventory.Count>0) {
			startItem = givenPlayer.inventory.GetItemIDList () [0];
		} else {
			startItem=givenPlayer.designatedItemID;
		}

		startOutfit = givenPlayer.outfitID;
		outFitEnhanced = false;

	}
	public void End(Player givenPlayer){
		
		endSpellList.Clear ();
		foreach (Player.SkillState currSS in givenPlayer.assignedSkills) {
			if(currSS!=null){
				endSpellList.Add (currSS.skillID);
			}
		}
		// List.Remove drops only the first match, so what remains are the skills gained during the
		// run; e.g. assigned A,B,C,D,E with starting skills A,B,C,D leaves E.
		endSpellList.Remove (startSpellBasic);
		endSpellList.Remove (startSpellDash);
		endSpellList.Remove (startSpellStandard);
		endSpellList.Remove (startSpellSignature);
		
		endSpellStock=string.Empty;
		// A stock skill equal to the starting standard skill does not count as gained.
		if (givenPlayer.stockSkill != null && givenPlayer.stockSkill.skillID!=startSpellStandard) {
			endSpellStock=givenPlayer.stockSkill.skillID;
		}

		endRelicList.Clear ();
		foreach (string currItem in givenPlayer.inventory.GetItemIDList()) {
			endRelicList.Add (currItem);
		}
		endRelicList.Remove (startItem);

	}
	
}
