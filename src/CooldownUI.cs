/*
 * Drives the skill-slot strip of one player's HUD. Awake builds a CooldownEntry for each
 * consecutive child named Skill0, Skill1 and so on, then calls Release so the strip starts hidden
 * and unowned. Claim binds a player, fills the entries, starts the ping stopwatch and subscribes
 * to skill-assignment events; Release unsubscribes and hides the strip. While a player is bound,
 * LateUpdate updates every entry each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos.ArrayExtensions;

public class CooldownUI : MonoBehaviour {
    //Skill colors
    public static Color readyBorderColor = new Color32(160, 160, 160, 255);
    public static Color notReadyBorderColor = new Color32(170, 170, 170, 60);
    public static Color signatureColor = new Color32(255, 204, 0, 255);

    //Skill original colors
    public static Color fullColor = new Color(1f, 1f, 1f, 1f);
    public static Color transparent = new Color(1f, 1f, 1f, 0.6f);
    public static Color darkened = new Color(0.4f, 0.4f, 0.4f, 0.6f);

    //Skill art for skill slots
    public Sprite[] skillBGSprites;

    private CooldownEntry[] cooldownEntries;
    private Player player;
    public StockSkillUI stockSkill;

	/// <summary>
	/// Throttles cooldown pings to at most one per cooldownPingDelay seconds; a new stopwatch
	/// starts on Claim and after each ping that is sent.
	/// </summary>
	private int cdPingStopwatchID;
	private float cooldownPingDelay = 0.5f;

	public void Awake () {
		List<CooldownEntry> tempEntries = new List<CooldownEntry>();
		int loopNum = 0;
		Transform skill = transform.Find("Skill" + loopNum);
		// Stops at the first missing index; for example, Skill0 to Skill3 with no Skill4 gives
		// four entries, even if a Skill5 exists.
		while (skill != null) {
			CooldownEntry newEntry = new CooldownEntry(skill, this);
			tempEntries.Add(newEntry);
			loopNum++;
			skill = transform.Find("Skill" + loopNum);
		}
		cooldownEntries = tempEntries.ToArray();
		Release();
	}

	public void Claim (Player newPlayer) {
		player = newPlayer;
		RefreshEntries();
		gameObject.SetActive(true);
		if (stockSkill != null) {
			stockSkill.Claim(newPlayer);
		}
		cdPingStopwatchID = ChaosStopwatch.Begin(cooldownPingDelay);
		player.assignSkillSlotEventHandlers += AssignSkillEvent;
	}

	public void Release () {
		if (player != null) {
			player.assignSkillSlotEventHandlers -= AssignSkillEvent;
		}
		player = null;
		if (stockSkill != null) {
			stockSkill.Release();
		}
		if (gameObject != null) {
			gameObject.SetActive(false);
		}
	}

	public void RefreshEntries () {
		if (player == null  ||  GameController.hideUI  ||  !GameController.activePlayers.Contains(player)) {
			return;
		}
		// Indexes cooldownEntries by the player's slot count, so the player must not have more
		// assigned skills than there are Skill children.
		for (int loopNum = 0; loopNum < player.assignedSkills.Length; loopNum++) {
			cooldownEntries[loopNum].SetSkill(player.assignedSkills[loopNum], player.inputDevice, loopNum);
		}
		if (stockSkill != null) {
			stockSkill.RefreshUI();
		}
	}

	public void LateUpdate () {
		if (player == null  ||  GameController.hideUI) {
			return;
		}
		foreach (CooldownEntry entry in cooldownEntries) {
			entry.EntryUpdate();
		}
	}

	public void RequestCDPing (string skillID) {
		if (ChaosStopwatch.Check(cdPingStopwatchID)) {
			cdPingStopwatchID = ChaosStopwatch.Begin(cooldownPingDelay);
			player.hud.CooldownPing(skillID);
		}
	}

	public static Sprite GetKeySpriteFromSkillSlot (int skillSlot, ChaosInputDevice inputDev) {
		string buttonName = "Slot" + skillSlot;
		// Slots 0 to 5 map to "Slot0" through "Slot5"; any other slot, such as -1 or 6, uses the
		// "EquipMenu" sprite.
		if (skillSlot < 0 || skillSlot > 5) {
			buttonName = "EquipMenu";
		}
		return GameUI.GetInputSprite(inputDev.inputScheme, buttonName);
	}

    public void AssignSkillEvent(Player.SkillState newSkill, int skillSlotNum) {
        // The array is indexed before the null check, so skillSlotNum must be within the entry
        // count. A null skill resets the background to its plain, non-signature, non-empowered
        // look.
        if (cooldownEntries[skillSlotNum] != null) {
            if (newSkill == null) {
                cooldownEntries[skillSlotNum].SetSkillBGSprite(false, false);
            } else {
                cooldownEntries[skillSlotNum].SetSkillBGSprite(newSkill.isSignature, newSkill.IsEmpowered);
            } 
        }
    }
}
