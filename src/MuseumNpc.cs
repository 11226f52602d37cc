/*
 * Museum tutorial NPCs whose behavior is chosen by dialog ID. Each worker grants a fixed set of
 * skills to all active players when its dialog exits. Dialog entries that explain a skill are
 * skipped when the player already has that skill. The final-event NPC starts the museum tutorial's
 * adventure coroutine instead.
 */
using UnityEngine;

public class MuseumNpc : Npc
{
    private bool skillAssigned;
    private MuseumTutorial museumTutorial;

    public override void Start()
    {
        base.Start();
        headLeftOffset = new Vector3(-0.0625f, 0f, 0f);
        if (myDialogID == "MuseumFinalEventNpc")
        {
            // Exiting depends on this reference, which is taken from the object named "Museum".
            museumTutorial = GameObject.Find("Museum").GetComponent<MuseumTutorial>();
            autoDisableNpc = true;
        }
        if (defaultXScale == -1)
        {
            // A default X scale of -1 turns the NPC toward a point 10 units to its left.
            FacePlayer(transform.position.x - 10);
        }
    }

    public override bool HandleConditionalInteraction()
    {
        switch (myDialogID)
        {
            case "MuseumWorker-Lobby":
                // The lobby worker ends its dialog at entry 1 if the player already has the dash.
                if (CurrentDialogIndex == 1 && player.HasSkill(Player.DashState.staticID))
                {
                    playerLeavingDialog = true;
                    return true;
                }
                break;
            case "MuseumWorker-Arcana":
                // If the player already has the wind slash, the dialog moves on to entry 2.
                if (CurrentDialogIndex == 0 && player.HasSkill(Player.WindSlashBasic.staticID))
                    CurrentDialogIndex = 2;
                break;
            case "MuseumWorker-Signature":
                if (CurrentDialogIndex == 0 && player.HasSkill(Player.ShootFireball.staticID))
                    CurrentDialogIndex = 1;
                break;
        }
        return false;
    }

    public override void Exiting()
    {
        // Each case checks only the interacting player's newest skill. AssignSkillToPlayers skips
        // any player who already holds a given skill, so later workers can re-grant earlier skills
        // to fill gaps.
        switch (myDialogID)
        {
            case "MuseumWorker-Lobby":
                if (!player.HasSkill(Player.DashState.staticID))
                {
                    AssignSkillToPlayers(Player.DashState.staticID, 1, false);
                }
                break;
            case "MuseumWorker-Arcana":
                if (!player.HasSkill(Player.WindSlashBasic.staticID))
                {
                    AssignSkillToPlayers(Player.WindSlashBasic.staticID, 0, false);
                    AssignSkillToPlayers(Player.DashState.staticID, 1, false);
                    AssignSkillToPlayers(Player.ShootFireArc.staticID, 2, false);
                }
                break;
            case "MuseumWorker-Signature":
                if (!player.HasSkill(Player.ShootFireball.staticID))
                {
                    AssignSkillToPlayers(Player.WindSlashBasic.staticID, 0, false);
                    AssignSkillToPlayers(Player.DashState.staticID, 1, false);
                    AssignSkillToPlayers(Player.ShootFireArc.staticID, 2, false);
                    // Only the fireball is passed true for setSig.
                    AssignSkillToPlayers(Player.ShootFireball.staticID, 3, true);
                }
                break;
            case "MuseumWorker-Course":
                autoTriggerDialog = false;
                if (!player.HasSkill(Player.ShootFireball.staticID))
                {
                    AssignSkillToPlayers(Player.WindSlashBasic.staticID, 0, false);
                    AssignSkillToPlayers(Player.DashState.staticID, 1, false);
                    AssignSkillToPlayers(Player.ShootFireArc.staticID, 2, false);
                    AssignSkillToPlayers(Player.ShootFireball.staticID, 3, true);
                }
                break;
            case "MuseumFinalEventNpc":
                museumTutorial.StartCoroutine(museumTutorial.StartAdventure());
                break;
        }
        base.Exiting();
    }

    public void AssignSkillToPlayers(string givenSkillID, int givenSlot = -1, bool setSig = false)
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null || player.HasSkill(givenSkillID)) continue;
            // If no slot is given, or the given slot is taken, GetEmptySkillSlot picks one, and a
            // -1 result skips that player. givenSlot is overwritten for the rest of the loop. For
            // example, if slot 2 is taken and slot 4 is free for the first player, later players
            // are tried at slot 4.
            if (givenSlot == -1 || player.assignedSkills[givenSlot] != null)
            {
                givenSlot = player.GetEmptySkillSlot();
                if (givenSlot == -1) continue;
            }
            player.AssignSkillSlot(givenSlot, givenSkillID, setSig, setSig);
            player.lowerHUD.cooldownUI.RefreshEntries();

            // The notice shows the key sprite for the slot that was actually used.
            player.newItemNoticeUI.Display(TextManager.GetSkillName(givenSkillID), IconManager.GetSkillIcon(givenSkillID), CooldownUI.GetKeySpriteFromSkillSlot(givenSlot, player.inputDevice));
            SoundManager.PlayAudio("Powerup", 1f);
        }
    }
}
