using UnityEngine;
using System.Linq;

/// <summary>
/// Cursed item, usable only in the hub, that removes randomly placed pits. It sets the level's
/// removeAllPits flag. It also walks every tileset decorator's global decorations and sets each pit
/// decoration's spawn chance to zero, or back to the default on deactivate.
/// </summary>
public class NoRandomPits : Item{
	public static string staticID = "NoRandomPits";
	
	public NoRandomPits(){
		ID = staticID;
		category = Category.Misc;
		
		isCursed = true;
		hubOnly = true;
	}
	
	public override void Activate(){
		SetModStatus(true);
	}
	public override void Deactivate(){
		SetModStatus(false);
	}
	
	private void SetModStatus(bool givenStatus){
		// Applies to future levels through a static flag shared by all levels.
		Level.removeAllPits = givenStatus;
		Decorator[] decoratorLibrary = Decorator.TileSetDecorators.Values.ToArray();
		
		if(givenStatus){
			for(int i = 0; i < decoratorLibrary.Length; i++){
				for(int d = 0; d < decoratorLibrary[i].globalDecorations0.Count; d++){
					if(decoratorLibrary[i].globalDecorations0[d] is PitDecoration){
						decoratorLibrary[i].globalDecorations0[d].spawnChance = 0;
					}
				}
			}
		}
		else{
			for(int i = 0; i < decoratorLibrary.Length; i++){
				for(int d = 0; d < decoratorLibrary[i].globalDecorations0.Count; d++){
					if(decoratorLibrary[i].globalDecorations0[d] is PitDecoration){
						// Every pit entry gets the same default chance back, not whatever value it
						// held before.
						decoratorLibrary[i].globalDecorations0[d].spawnChance = HallwayPitDecoration.defaultPitSpawnChance;
					}
				}
			}
		}
	}
}
