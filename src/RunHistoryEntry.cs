/*
 * Serializable summary of a finished run, plus the logic that keeps the best run per game mode.
 * Save builds an entry from the current game state and one player's build and works out the mode.
 * It stores the entry only if IsBetterRun beats the saved entry for that mode.
 */
using UnityEngine;

[System.Serializable]
public class RunHistoryEntry {
	
	public GameMode gameMode;
	
	public int loopCount=0;

	public int tierCount=1;
	public int stageCount=1;

	public string timeText="0:0";
	public string timeStr="0.0";
	
	public string[] relicIDs=new string[12];
	
	public string[] arcanaIDs=new string[7];
	public int[] arcanaTypes=new int[7];
	
	
	public string outfitID="Hope";
	
	public bool outfitUpgraded;

	public bool loopMode;

	public bool speedMode;

	public bool hardMode;

	public bool extraGold;

	public bool randomMode;

	public bool floorLock;

	public bool superSura;

	public bool coop;

	//	-How to Beat Your Last Time-
	
	//	Faster speed
	//	More Loops(reached/beat greater loop)
	//	More stages
	//	If deeper in Endless(further loop/stage progress), disregard time
	
	public static bool IsBetterRun(RunHistoryEntry newEntry, RunHistoryEntry oldEntry=null){
		// With no saved entry, any run counts as better.
		if (oldEntry == null) {
			return true;
		}
		if (newEntry.gameMode == GameMode.Endless) {
			// Endless progress is ranked first; e.g. loop 2, tier 3, stage 1 scores 231 and beats
			// loop 1, tier 5, stage 4 at 154. Equal scores fall through to the time check.
			int newScore = newEntry.loopCount * 100 + newEntry.tierCount * 10 + newEntry.stageCount;
			int oldScore = oldEntry.loopCount * 100 + oldEntry.tierCount * 10 + oldEntry.stageCount;
			if(newScore>oldScore){
				return true;
			}else if(newScore<oldScore){
				return false;
			}
		}
		// Otherwise the lower total time wins; an equal time is not better.
		return double.Parse(newEntry.timeStr)<double.Parse(oldEntry.timeStr);
	}
	public static void Save(){
		int tempPlayerID=0;
		
		Player tempP=null;
		
		
		// In co-op the entry records the build of the player with the most win tokens, otherwise
		// player 0's; the ID is then used as an index into activePlayers.
		if(GameController.coopOn){
			PlayerRunData winData=RunData.GetWinnerData();
			if(winData==null){
				tempPlayerID=0;
			}else if(winData.playerID>=0){
				tempPlayerID=winData.playerID;
			}
		}
		RunHistoryEntry currEntry=new RunHistoryEntry();
		currEntry.loopCount=GameController.loopCount;
		currEntry.tierCount=GameController.tierCount;
		currEntry.stageCount=GameController.stageCount;

		currEntry.coop=GameController.coopOn;

		currEntry.timeText=Globals.TimeToString(GameController.totalTime);
		currEntry.timeStr=GameController.totalTime.ToString();
		
		currEntry.loopMode=GameController.loopCount>0;
		currEntry.speedMode=Level.isBossRushMode;
		currEntry.hardMode=GameController.runModifier.HasMod(HardRunMod.staticID);


		if(!Level.isBossRushMode){
			currEntry.extraGold=JewelerNpc.goldTraded;
		}
		currEntry.randomMode=GameController.runModifier.HasMod(RandRunMod.staticID);

		currEntry.floorLock=EpicBeardWizardNpc.levelLocked;

		currEntry.superSura=RunData.superSuraDefeated;
		
		tempP=GameController.activePlayers[tempPlayerID];
		
		// Slots 0 to 5 take the assigned skills, leaving the last of the 7 slots for the stock
		// skill. Types are 2 for signature, 1 for empowered and 0 otherwise.
		for(int i=0;i<currEntry.arcanaIDs.Length-1;i+=1){
			
			if(tempP.assignedSkills[i]==null){
				continue;
			}
			
			currEntry.arcanaIDs[i]=tempP.assignedSkills[i].skillID;

			if(tempP.assignedSkills[i].isSignature){
				currEntry.arcanaTypes[i]=2;
			}else{
				currEntry.arcanaTypes[i]=tempP.assignedSkills[i].IsEmpowered?1:0;
			}
			
		}
		if(tempP.stockSkill!=null){
			currEntry.arcanaIDs[currEntry.arcanaIDs.Length-1]=tempP.stockSkill.skillID;
			currEntry.arcanaTypes[currEntry.arcanaIDs.Length-1]=tempP.stockSkill.IsEmpowered?1:0;
		}
		
		string[] relicArray=tempP.inventory.GetItemIDList().ToArray();
		
		for(int i=0;i<relicArray.Length;i+=1){
			
			// Relics keep their inventory positions, so a skipped blank entry leaves a null gap in
			// relicIDs.
			if(relicArray[i]==null || relicArray[i]==string.Empty){
				continue;
			}
			
			currEntry.relicIDs[i]=relicArray[i];
			
		}
		
		
		currEntry.outfitID=tempP.equippedOutfit.outfitID;
		currEntry.outfitUpgraded=tempP.outfitEnhanced;




		
		// Boss rush takes precedence over looping. gameMode must be set before IsBetterRun,
		// because both the Endless check and the saved-entry index depend on it.
		if(Level.isBossRushMode){
			currEntry.gameMode=GameMode.Speed;
		}else if(GameController.loopCount>0){
			currEntry.gameMode=GameMode.Endless;
		}else{
			currEntry.gameMode=GameMode.Standard;
		}
		if(IsBetterRun(currEntry,GameDataManager.gameVars.GetRunEntries()[(int)currEntry.gameMode])){

			GameDataManager.gameVars.SetRunEntry (currEntry);
			
			RunHistoryUI.newRecordFlags[(int)currEntry.gameMode]=true;
			
		}



	}
	
	
}
