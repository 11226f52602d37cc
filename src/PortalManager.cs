/*
 * Keeps static state for shortcut portals. There is one directed portal per store or room type,
 * leading to the level start, and a single redirect portal at the start that leads back to the
 * last portal used. CreateDirectedPortal spawns a directed portal and hands it to SetLastPortal,
 * which creates or retargets the redirect portal. ResetDirectedPortals switches them all off.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortalManager {
	
	
	public static Color itemColor = Color.green;
	public static Color skillColor = Color.magenta;
	public static Color miscColor = new Color(6F / 10f, 0f, 0f, 1f);
	public static Color startColor = Color.cyan;

	private static Vector2 lastPosition;
	public static Vector2 exitOffset=Vector2.down*1.5f;


	private static Portal lastPortal;
	private static Portal redirPortal;
	private static Portal currentPortal;
	private static Dictionary<Portal.PortalType,Portal> portDict=new Dictionary<Portal.PortalType, Portal>();

	
	public static void SetLastPortal(Portal givenPortal, Vector2 givenPosition){

		lastPortal = givenPortal;
		lastPosition = givenPosition;

		if (givenPortal == redirPortal) {//This part is to allow user to enter and return to already existing directed portal
			return;
		}

		// The first call creates the redirect portal at the level start; later calls retarget and
		// recolour that same portal instead of spawning another.
		if (redirPortal == null) {
			redirPortal = PortalManager.CreatePortal (Level.startPosition, lastPosition+exitOffset, lastPortal.color);
		} else {
			redirPortal.targetLocation=lastPosition;
			redirPortal.InitColor (lastPortal.color);
		}
	}
	public static void CreateDirectedPortal(Portal.PortalType givenType){
		if (Level.exitFound || !NextLevelLoader.InTierScene (string.Empty)) {
			return;
		}
		
		Vector2 spawn=Vector2.zero;
		Color col=Color.white;
		
		// Any other type keeps the zero spawn position and white colour.
		switch(givenType){
		case Portal.PortalType.Item:
			spawn=Level.itemStorePortalOutPosition;
			col=itemColor;
			break;
		case Portal.PortalType.Skill:
			spawn=Level.skillStorePortalOutPosition;
			col=skillColor;
			break;
		case Portal.PortalType.Misc:
			spawn=Level.miscRoomPortalOutPosition;
			col=miscColor;
			break;
		}
		// A second call for the same type replaces this dictionary entry with the new portal.
		portDict [givenType] = PortalManager.CreatePortal (spawn, Level.startPosition, col);

		SetLastPortal (portDict [givenType], spawn);
		
	}
	private static Portal CreatePortal(Vector2 givenSpawn,Vector2 givenTarget,Color givenColor){
		
		currentPortal = Globals.ChaosInst<Portal>(Portal.Prefab,null,givenSpawn);
		currentPortal.targetLocation=givenTarget;
		currentPortal.targetSpawnOffset = exitOffset;
		currentPortal.color = givenColor;
		currentPortal.createReturnPortal = false;
		currentPortal.useLocLog = true;
		
		return currentPortal;
		
	}
	/// <summary>
	/// Portals are only switched off and their references kept, so the next SetLastPortal reuses
	/// the existing redirect portal.
	/// </summary>
	public static void ResetDirectedPortals(){
		if (redirPortal != null) {
			redirPortal.SetPortalStatus (false);
		}
		foreach (Portal currP in portDict.Values) {
			if(currP!=null){
				currP.SetPortalStatus (false);
			}

		}
	}


}
