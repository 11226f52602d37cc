/*
 * Resets all game data at start. Then, on the first frame that has a non-null active player, it
 * makes every non-null active player death-proof, unlocks all their skills with a 0.25 cooldown,
 * and removes them from the allies list.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class SoundDesignTest : MonoBehaviour
{
    bool skillsUnlocked;
    List<string> allowedSkillIDs;

	void Start ()
    {
        GameDataManager.ResetAllData();
	}
	
	void Update ()
    {
        // Runs in one frame only. The flag is set by the first non-null player, but the loop still
        // finishes, so every non-null player present that frame is changed and later joiners are
        // not.
        if(!skillsUnlocked)
        {
            foreach (Player ply in GameController.activePlayers)
            {
                if (ply != null)
                {
                    skillsUnlocked = true;
                }
                else
                {
                    continue;
                }

                // This sound design portion of this soup allows for all players to not be damaged.
                ply.health.deathProof.AddMod(new BoolVarStatMod("DEBUG",true, 10));
                foreach (Player.SkillState skillState in ply.skillsDict.Values)
                {
                    skillState.isUnlocked = true;
                    skillState.skillData.SetValue("cooldown", 0.25f);
                }

                // Removing the player from GameController.allies takes them out of whatever uses
                // that list.
                GameController.allies.Remove(ply.gameObject);
            }
        }
    }    
}
