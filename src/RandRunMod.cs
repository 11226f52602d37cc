/*
 * Run modifier that randomizes every active player's build when the next level loads, restarts run
 * tracking from the new builds, and shortly after loading announces each player's first item. Each
 * load hook switches its own flag off, so each runs once.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class RandRunMod : RunMod {
	
	public static string staticID="RandomRun";
	
	public RandRunMod(){
		
		modID=staticID;
		
		useOnLoadComplete=true;
		useOnLevelWasLoaded=true;

		activateImmediately=false;

	}
	public override void Activate ()
		
	{
		foreach(Player currP in GameController.activePlayers){
			if(currP==null){
				continue;
			}
			// Randomizing comes before RunData.InitRun so the recorded starting build is the
			// randomized one; the first argument is false for the Pride outfit.
			currP.RandomizeBuild((currP.outfitID!="Pride"),true,true);
		}

		RunData.Reset ();
		RunData.InitRun ();

		LootManager.Reset();

	}
	public override void OnLoadComplete ()
	
	{
		base.OnLoadComplete ();
		
		GameController.runModifier.StartCoroutine(AnnounceRandItems());
		
		useOnLoadComplete=false;
	}
	
	public override void OnLevelWasLoaded ()
	
	{
		base.OnLevelWasLoaded ();
		
		Activate();
		
		useOnLevelWasLoaded=false;
	
	}
	
	
	private IEnumerator AnnounceRandItems(){
		
		yield return Globals.waitForQuarter;
		
		foreach(Player currP in GameController.activePlayers){
			if(currP==null || currP.inventory==null || currP.inventory.itemDict==null || currP.inventory.itemDict.Keys.Count==0){
				continue;
			}
			
			currP.newItemNoticeUI.Display(TextManager.GetItemName(System.Linq.Enumerable.First(currP.inventory.itemDict.Values).ID),IconManager.GetItemIcon(System.Linq.Enumerable.First(currP.inventory.itemDict.Values).ID),null,false,false);
		}
		
	}


}
