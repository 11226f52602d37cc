/*
 * Static record of the current run: per-player data keyed by player ID, scene timestamps, and
 * flags for stores and rooms found. InitRun and EndRun each act once per run, guarded by
 * runStarted and runCompleted, until Reset clears both and invokes the reset handlers. The start
 * and reset delegates are invoked only when something is subscribed.
 */
using UnityEngine;
using System.Collections.Generic;

public static class RunData {

	public static RunEvent runStartEventHandlers;
	public static RunEvent runResetEventHandlers;


	public static bool runStarted=false;
	public static bool runCompleted=false;

	public static List<Tuple<string,string>> timestampList=new List<Tuple<string,string>>();
	public static Dictionary<int,PlayerRunData> prdDict=new Dictionary<int,PlayerRunData>();


	public static bool reqSkillStoreFound=false;
	public static bool reqItemStoreFound=false;
	public static bool miscCursedStoreFound=false;
	public static bool miscPinataRoomFound=false;
	public static bool miscNurseRoomFound=false;
	public static bool miscSlotsRoomFound=false;
	public static bool miscCollectorRoomFound=false;
	public static bool miscTailorRoomFound=false;
	public static bool miscBankerRoomFound=false;
	public static bool superSuraDefeated=false;

	
	public static void Reset(){
		runStarted=false;
		runCompleted=false;
		timestampList.Clear ();
		prdDict.Clear ();

		reqSkillStoreFound=false;
		reqItemStoreFound=false;
		miscCursedStoreFound=false;
		miscPinataRoomFound=false;
		miscNurseRoomFound=false;
		miscSlotsRoomFound=false;
		miscCollectorRoomFound=false;
		miscTailorRoomFound=false;
		miscBankerRoomFound=false;
		superSuraDefeated=false;


		if (runResetEventHandlers != null) {
			runResetEventHandlers ();
		}
	}
	public static void InitRun(){
		if (runStarted) {
			return;
		}

		runStarted = true;

		timestampList.Clear ();
		prdDict.Clear ();

		foreach (Player currP in GameController.activePlayers) {
			// Entries are keyed by playerID, so two players sharing an ID leave only the later
			// one.
			prdDict[currP.playerID]=new PlayerRunData(currP);
		}

		if (runStartEventHandlers != null) {
			runStartEventHandlers ();
		}
	}
	public static void EndRun(){
		if (runCompleted) {
			return;
		}
		runCompleted = true;
		foreach (Player currP in GameController.activePlayers) {
			// Players with no entry from InitRun are skipped.
			if(prdDict.ContainsKey(currP.playerID)){
				prdDict[currP.playerID].End(currP);
			}
		}
	}
	public static void AddTimeStamp(){
		// Timestamps are taken only between InitRun and EndRun; each pairs the current scene name
		// with the formatted total time.
		if (!runStarted || runCompleted || timestampList == null) {
			return;
		}
		timestampList.Add( new Tuple<string,string>( GameController.CurrentSceneName, Globals.TimeToString(GameController.totalTime) ) );
	}
	public static int GetPvpWinnerID(){
		foreach(PlayerRunData currData in prdDict.Values){
			if(currData!=null && currData.pvpWon){
				return currData.playerID;
			}
		}
		return -1;
	}
	public static void SetPvpWinner(int givenID){
		foreach(PlayerRunData currData in prdDict.Values){
			if(currData!=null){
				// Only the matching ID is marked; an ID with no entry clears the flag on everyone.
				currData.pvpWon=currData.playerID==givenID;
			}
		}
	}
	public static void GiveWinToken(int givenID){
		if(!prdDict.ContainsKey(givenID)){
			return;
		}
		prdDict[givenID].winTokenCount+=1;
	}
	/// <summary>
	/// Returns the entry with the most win tokens, or null when there are none. A tie is settled by
	/// a coin flip against the current leader; e.g. tokens 2 and 3 give the player with 3, while 2
	/// and 2 give either one.
	/// </summary>
	public static PlayerRunData GetWinnerData(){
		PlayerRunData winData=null;
		foreach(PlayerRunData currData in prdDict.Values){
			if(currData==null){
				continue;
			}
			if(winData==null){
				winData=currData;
			}else if(currData.winTokenCount>winData.winTokenCount){
				winData=currData;
			}else if(currData.winTokenCount==winData.winTokenCount && Globals.RandBool){
				winData=currData;
			}
		}
		return winData;
	}
	/// <summary>
	/// Returns the first entry whose ID differs from the given one, so with two players it is the
	/// other player; null if there is none.
	/// </summary>
	public static PlayerRunData GetOtherData(int givenID){
		foreach(PlayerRunData currData in prdDict.Values){
			if(currData==null){
				continue;
			}
			if(currData.playerID!=givenID){
				return currData;
			}
		}
		return null;
	}
	public static void PrintRunData(){
		string stringToPrint=string.Empty;
		stringToPrint+="\n";
		stringToPrint+="Win Tokens:\n";
		foreach(PlayerRunData currPRD in prdDict.Values){
			stringToPrint+=currPRD.playerID+" : "+currPRD.winTokenCount+"\n";
		}
		stringToPrint+="\n";
		stringToPrint+="Cursed Store: "+miscCursedStoreFound+"\n";
		stringToPrint+="Pinata Room: "+miscPinataRoomFound+"\n";
		stringToPrint+="Nurse Room: "+miscNurseRoomFound+"\n";
		stringToPrint+="Slots Room: "+miscSlotsRoomFound+"\n";
		stringToPrint+="Collector Room: "+miscCollectorRoomFound+"\n";
		stringToPrint+="Tailor Room: "+miscTailorRoomFound+"\n";
		stringToPrint+="Banker Room: "+miscBankerRoomFound+"\n";
		stringToPrint+="Super Sura: "+superSuraDefeated+"\n";
		Debug.Log (stringToPrint);
	}


	public delegate void RunEvent();
	
}
