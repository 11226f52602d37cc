/*
 * Tutorial version of the player room. Once loading ends and a player exists, it unlocks an
 * achievement and plays a scripted wake-up: players lie paused, two dialogs run through the
 * landing NPC, and the players are released after the second dialog.
 */
using UnityEngine;
using System.Collections;
using Chaos;

using AnimatorExtension = Chaos.AnimatorExtensions.AnimationExtension;

public class PlayerRoomTutorial : PlayerRoom {

	public Npc landingNpc;
	bool eventStarted;

	public Npc mirrorNpc;

	public override void Update()
	{
		// eventStarted makes this fire only once; base.Update still runs every frame for the exit
		// portal.
		if (!eventStarted && !LoadingScreen.loading && GameController.activePlayers.Length > 0)
		{
			eventStarted = true;
			AchievementManager.UnlockAchievement(Achievement.CompleteTutorial, false);
			StartCoroutine(WakeUpPlayers());
		}
		base.Update();
	}

	IEnumerator WakeUpPlayers()
	{
		Player activePlayer = GameController.activePlayers[0];
		GameController.PauseAllPlayers(true);
		foreach (Player player in GameController.activePlayers)
		{
			// Normalized time 1 starts DeadDown at its end.
			player.anim.Play("DeadDown", -1, 1);
		}
		mirrorNpc.anim.Play("Spawn", -1, 0f);

		yield return new WaitForSeconds(1f);

		landingNpc.ForcePlayerActivation(activePlayer);
		mirrorNpc.anim.Play("Speak", -1, 0f);

		yield return null;

		while (DialogManager.dialogInProgress)
			yield return null;

		Animator playerAnim = null;
		foreach (Player player in GameController.activePlayers)
		{
			player.anim.Play("GetUp", -1, 0f);
			playerAnim = player.anim;
		}

		yield return null;

		// Waits only on the animator of the last player in the loop.
		while (!AnimatorExtension.AnimPlayed(playerAnim, 1))
			yield return null;

		yield return new WaitForSeconds(0.33f);

		landingNpc.myDialogID = "PlayerRoomTutorial-Intro1";
		landingNpc.enabled = true;
		landingNpc.ForcePlayerActivation(activePlayer);
		yield return null;

		while (DialogManager.dialogInProgress)
			yield return null;

		mirrorNpc.anim.Play("Hide", -1, 0f);
		GameController.PauseAllPlayers(false);
	}
}
