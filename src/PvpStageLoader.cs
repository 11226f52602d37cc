/*
 * Level loader for a PvP stage portal. It runs its base update and trigger handling only while
 * co-op is on and both players have joined. When used, it stores the chosen room name and then
 * loads the arena scene.
 */
using UnityEngine;

public class PvpStageLoader : NextLevelLoader {
	
	public string pvpRoomName=string.Empty;
	private bool portalIsReady;
	
	public override void LoadNextLevel ()
	{
		PvpController.selectedRoomName=pvpRoomName;
		GameController.LoadLevel ("PvPArena");
	}

	public override void Update ()
	{
		portalIsReady = GameController.coopOn && GameController.p1Joined && GameController.p2Joined;
		if(portalIsReady){
			base.Update ();
		}


	}
	public override void OnTriggerStay2D (Collider2D col)
	{
		if(portalIsReady){
			base.OnTriggerStay2D (col);
		}
	}
	public override void OnTriggerExit2D (Collider2D col)
	{
		if(portalIsReady){
			base.OnTriggerExit2D (col);
		}
	}



}
