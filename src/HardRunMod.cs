/*
 * Run modifier that sets GameController.startingDifficulty to 3 on activation and to 0 on
 * deactivation; activation also turns on EnemyGlobalStatManager.useDiffScaling, which deactivation
 * leaves as it is.
 */
using System.Collections.Generic;

public class HardRunMod : RunMod {
	
	public static string staticID="HardRunMod";

	List<Item> removeList;
	
	public HardRunMod(){
		
		modID=staticID;
		
	}
	public override void Activate ()

	{
		SetHardModeStatus(true);
	}
	public override void Deactivate ()
	
	{
		SetHardModeStatus(false);
	}
	
	
	private void SetHardModeStatus(bool givenStatus){
		
		GameController.startingDifficulty=(givenStatus)? 3 : 0;
		
		if(givenStatus){
			EnemyGlobalStatManager.useDiffScaling=givenStatus;
		}
		
	}

}
