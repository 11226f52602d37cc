/*
 * Drives one skill slot's HUD display from a bound Player.SkillState, switching between disabled,
 * ready, not-ready and cooldown looks. The constructor finds the slot's child objects by name, and
 * SetSkill binds a skill, its icon and its input-key sprite. EntryUpdate is meant to run
 * repeatedly from CooldownUI and picks a view from the skill's cooldownRef. currentState is shared
 * by every setter: it lets SetReady and SetNotReady skip repeated work, and it detects a move out
 * of Cooldown so a cooldown-finished audio ping can be requested through cooldownUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class CooldownEntry {
	private GameObject skillBG;
	public Image skillBorder;
	private Image skillButtonImage;
	private Image skillIcon;
	private GameObject skillBGInactive;
	private Image skillBGOverlay;

	private Player.SkillState skillState;
	private Text skillCooldownText;

	private CooldownUI cooldownUI;
	private float remainingChargeCD;
	private float remainingCD;

	/// <summary>
	/// Disabled stops all runtime updates, Ready and NotReady let their setters return early when
	/// already applied, and Cooldown marks the state whose exit triggers an audio ping.
	/// </summary>
	private enum CooldownEntryState { Disabled, Ready, NotReady, Cooldown }
	private CooldownEntryState currentState;


	public CooldownEntry(Transform parentTrans, CooldownUI newCooldownUI) {
		cooldownUI = newCooldownUI;

		skillBG = parentTrans.Find("SkillBG").gameObject;
		skillBorder = skillBG.GetComponent<Image>();
		skillButtonImage = parentTrans.Find("SkillButton").GetComponent<Image>();
		skillIcon = parentTrans.Find("SkillIcon").GetComponent<Image>();
		skillBGInactive = parentTrans.Find("SkillBGInactive").gameObject;
		skillBGOverlay = parentTrans.Find("SkillBGOverlay").GetComponent<Image>();
		skillCooldownText = parentTrans.Find("SkillCooldown").GetComponent<Text>();

		Disable();
	}


	#region Runtime Updates
	// Subroutine for CooldownUI
	public void EntryUpdate() {
		// An entry with no bound skill, or one that is disabled, is left exactly as it was last
		// drawn.
		if (currentState == CooldownEntryState.Disabled || skillState == null) {
			return;
		}

		// While cooldownRef is charging, charge skills get the charge-count view and every other
		// skill gets the plain countdown.
		if (skillState.cooldownRef.IsCharging) {
			if (skillState.isChargeSkill) {
				SetChargeCooldown();
			}
			else {
				SetCooldown();
			}
		}
		else if (skillState.IsReady()) {
			SetSkillBGSprite(skillState.isSignature, skillState.IsEmpowered);
			SetReady();
		}
		else {
			SetNotReady();
		}
	}

	// Charging Status
	public void SetChargeCooldown() {
		currentState = CooldownEntryState.Cooldown;
		skillBorder.fillAmount = skillState.cooldownRef.TotalChargePercentage;
		skillBG.SetActive(true);
		skillBGInactive.SetActive(true);

		// Charge count is full
		if (skillState.cooldownRef.Ready) {
			// We've freshly filled up plus, ping audio
			if (skillState.IsReady() && skillState.cooldownRef.queueCDPing) {
				skillState.cooldownRef.queueCDPing = false;
				cooldownUI.RequestCDPing(skillState.skillID);
			}
			
			// Skill is still active
			if (skillState.IsReady()) {
				skillBGOverlay.enabled = false;
				skillIcon.color = Vector4.one;
				skillButtonImage.color = CooldownUI.fullColor;
			}
			// Skill used up charge
			else {
				skillBGOverlay.enabled = true;
				skillIcon.color = CooldownUI.transparent;
				skillButtonImage.color = CooldownUI.darkened;
			}

			// With charges available, the text shows how many charges remain instead of a time.
			skillCooldownText.text = skillState.cooldownRef.chargeCount.ToString();
		}
		// Not ready
		else {
			skillBGOverlay.enabled = true;
			skillIcon.color = CooldownUI.transparent;
			skillButtonImage.color = CooldownUI.darkened;
			
			// The overlay fill is remaining time over the matching total, so 1.5 s left of a 3 s
			// charge delay gives a fill of 0.5.
			if (skillState.cooldownRef.OnChargeDelay) {
				remainingChargeCD = skillState.cooldownRef.RemainingDelayTime;
				skillBGOverlay.fillAmount = remainingChargeCD / skillState.cooldownRef.chargeDelayTime;
			}
			else {
				remainingChargeCD = skillState.cooldownRef.RemainingTime;
                skillBGOverlay.fillAmount = remainingChargeCD / skillState.cooldownRef.MaxTime;
			}

			// Below ten seconds one decimal is shown, so 4.27 displays as "4.3", while 12.6
			// displays as "13".
			skillCooldownText.text = remainingChargeCD.ToString(remainingChargeCD < 10.0f? "0.0" : "0");
		}
	}
		
	// Unusable
	public void SetNotReady() {
		// This early return makes the layout change and the ping happen only on a transition into
		// NotReady.
		if (currentState == CooldownEntryState.NotReady) {
			return;
		}

		skillBG.SetActive(false);
		skillBGInactive.SetActive(true);
        
		skillIcon.color = CooldownUI.transparent;
		skillBGOverlay.enabled = true;
		skillBGOverlay.fillAmount = 1.0f;

		skillCooldownText.text = string.Empty;
		skillButtonImage.color = CooldownUI.darkened;

		// Came off cooldown, ping audio
		if (currentState == CooldownEntryState.Cooldown && skillState != null) {
			cooldownUI.RequestCDPing(skillState.skillID);
		}

		// The state is written last because the ping check above must see the previous state.
		currentState = CooldownEntryState.NotReady;
	}

	// SkillState Helper Function
	public void SetSkillBGSprite(bool isSignature, bool isEmpowered) {
		if (isSignature) {
			skillBorder.sprite = cooldownUI.skillBGSprites[4];
		}
		else if (isEmpowered) {
			skillBorder.sprite = cooldownUI.skillBGSprites[2];
		}
		else {
			skillBorder.sprite = cooldownUI.skillBGSprites[0];
		}
	}

	// Usable
	public void SetReady() {
		if (currentState == CooldownEntryState.Ready) {
			return;
		}

		skillBG.SetActive(true);
		skillBGInactive.SetActive(false);
        
		skillIcon.color = Vector4.one;
		skillBGOverlay.enabled = false;
		skillBGOverlay.fillAmount = 0.01f;

		skillButtonImage.color = CooldownUI.fullColor;


		// Charge skills show their maximum charge count and a partial border, while other skills
		// show a full border and no text.
		if (skillState.isChargeSkill) {
			skillBorder.fillAmount = skillState.cooldownRef.TotalChargePercentage;
			skillCooldownText.text = skillState.cooldownRef.MaxChargeCount.ToString();
		}
		else {
			skillCooldownText.text = string.Empty;
			skillBorder.fillAmount = 1f;
		}

		// Came off cooldown, ping audio
		if (currentState == CooldownEntryState.Cooldown) {
			cooldownUI.RequestCDPing(skillState.skillID);
		}

		currentState = CooldownEntryState.Ready;
	}

	// Cooling Down
	public void SetCooldown() {
		// On entering cooldown, SetNotReady resets the visuals first. It cannot ping here because
		// the state is not yet Cooldown.
		if (currentState != CooldownEntryState.Cooldown) {
			SetNotReady();
			skillBGOverlay.enabled = true;
			currentState = CooldownEntryState.Cooldown;
		}

		remainingCD = skillState.cooldownRef.RemainingTime;
		// At zero, SetNotReady runs while the state is still Cooldown, so it pings and switches to
		// NotReady. A later EntryUpdate can then move the entry to Ready.
		if (remainingCD == 0f) {
			SetNotReady();
			return;
		}
		
		skillCooldownText.text = remainingCD.ToString(remainingCD < 10.0f? "0.0" : "0");
		// The overlay fill is 1 minus TimePercentage, so a TimePercentage of 0.25 leaves a fill of
		// 0.75.
		skillBGOverlay.fillAmount = 1f - skillState.cooldownRef.TimePercentage;
	}
	#endregion
	
	
	#region Other Updates
	// Set Entry to have given SkillState
	public void SetSkill(Player.SkillState newSkillState, ChaosInputDevice inputDev, int slot) {
		// Unbinding forces Disable to run even if the entry already counts as disabled.
		if (newSkillState == null) {
			skillState = null;
			Disable(true);
			return;
		}

		skillState = newSkillState;
		if (skillIcon != null) {
			skillIcon.sprite = IconManager.GetSkillIcon(newSkillState.skillID);
		}

		if (skillButtonImage != null) {
			skillButtonImage.sprite = CooldownUI.GetKeySpriteFromSkillSlot(slot, inputDev);
			skillButtonImage.enabled = true;
		}

		// Ready State Set
		SetSkillBGSprite(newSkillState.isSignature, newSkillState.IsEmpowered);
		// A newly bound skill starts in the NotReady view, and EntryUpdate moves it on from there.
		SetNotReady();
	}

	// Set to blank state
	public void Disable(bool forceUpdate = false) {
		// Without forceUpdate, an entry already marked Disabled is not redrawn.
		if (!forceUpdate && currentState == CooldownEntryState.Disabled) {
			return;
		}
		
		SetNotReady();
		skillIcon.sprite = IconManager.GetSkillIcon("Disabled");
		skillButtonImage.enabled = false;
		skillCooldownText.text = string.Empty;

		currentState = CooldownEntryState.Disabled;
	}
	#endregion
}
