/*
 * Runs the end-of-run summary screen, which reveals the run stats and both players' builds step by
 * step and then waits for a confirm or cancel choice that loads the next scene. Awake caches child
 * UI references by hierarchy path, registers the texts with TextManager, and builds two
 * PlayerBuildRefs with their own material copies. Start then hides every image and stat row.
 * Activate starts the ShowDeathSummary coroutine, which fades in the background and fills each row
 * after a short delay. It then loads each player panel, shows the input prompts, polls input every
 * frame, and finally resets everything so the screen can be shown again.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class DeathSummaryUI : MonoBehaviour {
	#region Structs
	/// <summary>
	/// References for one player's build panel: the outfit, seven skill slots (six assigned plus
	/// the stock skill) and twelve item slots. The arrays are sized here and filled in Awake.
	/// </summary>
	private class PlayerBuildRefs {
		public Transform objTrans;
		public Image outfitImage;
		public Image outfitSparkle;
		public Image[] skillIcons;
		public Image[] skillBGs;
		public Image[] itemIcons;
		public Image[] itemBGs;

		public PlayerBuildRefs() {
			skillIcons = new Image[7];
			skillBGs = new Image[7];
			itemIcons = new Image[12];
			itemBGs = new Image[12];
		}

		/// <summary>
		/// This expects every slot to have been assigned, as Awake does, before it is called.
		/// </summary>
		public void SetVisible(bool givenStatus) {
			outfitImage.enabled = givenStatus;
			outfitSparkle.enabled = givenStatus;

			int i = 0;
			while (i < 7) {
				skillIcons[i].enabled = givenStatus;
				skillBGs[i].enabled = givenStatus;
				i++;
			}

			i = 0;
			while (i < 12) {
				itemIcons[i].enabled = givenStatus;
				itemBGs[i].enabled = givenStatus;
				i++;
			}
		}

		/// <summary>
		/// A null player leaves the panel untouched, so it stays hidden from the earlier
		/// SetVisible(false).
		/// </summary>
		public void LoadPlayer(Player givenPlayer, bool win = false) {
			if (givenPlayer == null) {
				return;
			}

			outfitImage.sprite = IconManager.GetWizardSprite(win? "WizardJokePose0" : "WizardDeadDown8");
			// The palette index goes onto the per-panel material copy made in Awake, so the two
			// players' outfits never share a tint.
			outfitImage.material.SetFloat("_PaletteIndex", givenPlayer.outfitColorIndex);
			outfitImage.enabled = true;

			outfitSparkle.enabled = givenPlayer.outfitEnhanced;

			// Slots 0 to 5 show assignedSkills, and slot 6 shows the stock skill.
			for (int i = 0; i < 6; i++) {
				SetSkillIcon(i, givenPlayer.assignedSkills[i]);
			}

			SetSkillIcon(6, givenPlayer.stockSkill);

			List<string> itemList = givenPlayer.inventory.GetItemIDList();
			int itemCount = itemList.Count;
			// Only the first twelve items fit, and unused slots are hidden. For example, five
			// items fill slots 0 to 4 and hide slots 5 to 11.
			for (int i = 0; i < 12; i++) {
				if (i < itemCount) {
					itemIcons[i].sprite = IconManager.GetItemIcon(itemList[i]);
					itemIcons[i].enabled = true;
					itemBGs[i].enabled = true;

					// Cursed items get the reddish background and outline. Each slot's outline is
					// set on its own material copy from Awake.
					if (givenPlayer.inventory.GetItem(itemList[i]).isCursed) {
						itemBGs[i].color = cursedItemBGColor;
						itemBGs[i].material.SetColor("_OutlineColor", cursedItemOutlineColor);
					}
					else {
						itemBGs[i].color = itemBGColor;
						itemBGs[i].material.SetColor("_OutlineColor", itemOutlineColor);
					}
				}
				else {
					itemIcons[i].enabled = false;
					itemBGs[i].enabled = false;
				}
			}
		}

		/// <summary>
		/// A null skill shows the disabled icon on a standard frame. Otherwise a signature frame
		/// takes precedence over an empowered one. The frame sprites are read through
		/// GameUI.deathSummary rather than this instance.
		/// </summary>
		private void SetSkillIcon(int givenIndex, Player.SkillState givenSkill) {
			if (givenSkill == null) {
				skillIcons[givenIndex].sprite = IconManager.GetSkillIcon("Disabled");
				skillBGs[givenIndex].sprite = GameUI.deathSummary.skillStandard;
			}
			else {
				skillIcons[givenIndex].sprite = IconManager.GetSkillIcon(givenSkill.skillID);
				if (givenSkill.isSignature) {
					skillBGs[givenIndex].sprite = GameUI.deathSummary.skillSig;
				}
				else if (givenSkill.IsEmpowered) {
					skillBGs[givenIndex].sprite = GameUI.deathSummary.skillEmpowered;
				}
				else {
					skillBGs[givenIndex].sprite = GameUI.deathSummary.skillStandard;
				}
			}
			skillIcons[givenIndex].enabled = true;
			skillBGs[givenIndex].SetNativeSize();
			skillBGs[givenIndex].enabled = true;
		}
	}
	#endregion


	#region Constants
	/// <summary>
	/// These colors are static so that the nested PlayerBuildRefs can read them without a reference
	/// to this component.
	/// </summary>
	public static Color itemBGColor = new Color(0.17647f, 0.17647f, 0.17647f);
	public static Color itemOutlineColor = new Color(0.33720f, 0.33720f, 0.33720f);

	public static Color cursedItemBGColor = new Color(0.20784f, 0.10980f, 0.10980f);
	public static Color cursedItemOutlineColor = new Color(0.38824f, 0.21961f, 0.21961f);

	private string deathDialogID = "PlayerDeath";
	private float bgImageFadeInTime = 0.5f;
	/// <summary>
	/// The WaitForSeconds objects are created once and reused for every paced step of the reveal.
	/// </summary>
	private WaitForSeconds waitForDisplayDelay = new WaitForSeconds(0.1f);
	private WaitForSeconds waitForShortDelay = new WaitForSeconds(0.07f);
	#endregion


	#region Variables
	/// <summary>
	/// Every Image under this object is captured once, so Start and Deactivate can hide them all
	/// together.
	/// </summary>
	private Image[] allImages;
	private int imageCount;

	private Image bgImage;

	/// <summary>
	/// Keys are title, stage, plat, time, breakTitle, breakValue, confirm and cancel. ResetStats
	/// hides the parent row of each one.
	/// </summary>
	private Dictionary<string, Text> stats;
	private Image statTopDivider;
	private Image statBotDivider;

	private GameObject buttonPromptsObj;
	private Image confirmButtonImage;
	private Image cancelButtonImage;

	private bool inCreditsScene;
	private bool gameWon;

	public Sprite skillStandard;
	public Sprite skillEmpowered;
	public Sprite skillSig;
	#endregion


	#region Runtime Variables
	private PlayerBuildRefs[] playerRefs;
	#endregion


	#region Main Methods
	private void Awake() {
		allImages = GetComponentsInChildren<Image>();
		imageCount = allImages.Length;
		bgImage = transform.Find("BackgroundImage").GetComponent<Image>();

		stats = new Dictionary<string, Text>();
		statTopDivider = transform.Find("RunStats/Title/DividerTop").GetComponent<Image>();
		statBotDivider = transform.Find("RunStats/Title/DividerBot").GetComponent<Image>();
		stats["title"] = transform.Find("RunStats/Title/Title").GetComponent<Text>();

		stats["stage"] = transform.Find("RunStats/Stage/Value").GetComponent<Text>();
		stats["plat"] = transform.Find("RunStats/Plat/Value").GetComponent<Text>();
		stats["time"] = transform.Find("RunStats/Time/Value").GetComponent<Text>();

		stats["breakTitle"] = transform.Find("RunStats/Breakdown/Title").GetComponent<Text>();
		stats["breakValue"] = transform.Find("RunStats/Breakdown/Value").GetComponent<Text>();

		buttonPromptsObj = transform.Find("ButtonPrompts").gameObject;
		confirmButtonImage = buttonPromptsObj.transform.Find("Confirm/Image").GetComponent<Image>();
		cancelButtonImage = buttonPromptsObj.transform.Find("Cancel/Image").GetComponent<Image>();
		stats["confirm"] = buttonPromptsObj.transform.Find("Confirm/Text").GetComponent<Text>();
		stats["cancel"] = buttonPromptsObj.transform.Find("Cancel/Text").GetComponent<Text>();

		// The value texts are registered with an empty key because their text is written at
		// runtime. The labels and prompts are registered with their text keys.
		TextManager.AddUIRef(string.Empty, stats["title"], true);
		TextManager.AddUIRef(string.Empty, stats["stage"], true);
		TextManager.AddUIRef(string.Empty, stats["plat"], true);
		TextManager.AddUIRef(string.Empty, stats["time"], true);
		TextManager.AddUIRef(string.Empty, stats["breakTitle"], true);
		TextManager.AddUIRef(string.Empty, stats["breakValue"], true);
		TextManager.AddUIRef("deathSummary-stage", transform.Find("RunStats/Stage/Title").GetComponent<Text>(), true);
		TextManager.AddUIRef("deathSummary-plat", transform.Find("RunStats/Plat/Title").GetComponent<Text>(), true);
		TextManager.AddUIRef("deathSummary-time", transform.Find("RunStats/Time/Title").GetComponent<Text>(), true);
		TextManager.AddUIRef("deathSummary-confirm", stats["confirm"], true);
		TextManager.AddUIRef("deathSummary-cancel", stats["cancel"], true);

		playerRefs = new PlayerBuildRefs[2];
		for (int i = 0; i < 2; i++) {
			playerRefs[i] = new PlayerBuildRefs();
			playerRefs[i].objTrans = transform.Find("PlayerBuild/Player" + i);
			playerRefs[i].outfitImage = playerRefs[i].objTrans.Find("Outfit/OutfitImage").GetComponent<Image>();

			// The material is copied so that the palette and outline changes for one panel do not
			// alter the shared material.
			playerRefs[i].outfitImage.material = new Material(playerRefs[i].outfitImage.material);
			playerRefs[i].outfitImage.material.SetColor("_OutlineColor", Color.white);

			playerRefs[i].outfitSparkle = playerRefs[i].objTrans.Find("Outfit/OutfitEnhanced").GetComponent<Image>();

			Transform tempSkillsTrans = playerRefs[i].objTrans.Find("Skills");
			for (int j = 0; j < 7; j++) {
				playerRefs[i].skillIcons[j] = tempSkillsTrans.Find("Skill" + j + "/SkillIcon").GetComponent<Image>();
				playerRefs[i].skillBGs[j] = tempSkillsTrans.Find("Skill" + j + "/SkillBG").GetComponent<Image>();
			}

			Transform tempItemsTrans = playerRefs[i].objTrans.Find("Items");
			for (int j = 0; j < 12; j++) {
				playerRefs[i].itemBGs[j] = tempItemsTrans.Find("Item" + j + "/ItemBG").GetComponent<Image>();
				playerRefs[i].itemIcons[j] = tempItemsTrans.Find("Item" + j + "/ItemIcon").GetComponent<Image>();

				playerRefs[i].itemBGs[j].material = new Material(playerRefs[i].itemBGs[j].material);
				playerRefs[i].itemBGs[j].material.SetColor("_OutlineColor", itemOutlineColor);
			}
			playerRefs[i].SetVisible(false);
		}
	}

	private void Start() {
		for (int i = 0; i < imageCount; i++) {
			allImages[i].enabled = false;
		}
		ResetStats();
	}
	#endregion


	#region Load/Unload
	public void Activate(float fadeInOverride = -1.0f) {
		// In the credits scene the cancel option is dropped and confirm leads to the epilogue.
		inCreditsScene = (Application.loadedLevelName == "Credits");
		StartCoroutine(ShowDeathSummary(fadeInOverride));
	}
	public void Deactivate(float fadeOutTime = 1.0f) {
		for (int i = 0; i < imageCount; i++) {
			allImages[i].enabled = false;
		}
	}

	private IEnumerator ShowDeathSummary(float fadeInOverride = -1.0f) {
		// The run counts as won when at least one player is still alive.
		gameWon = !GameController.AllPlayersDead();

		// A positive override waits only for the fade itself. The default waits for the 0.5 s fade
		// plus another 0.5 s.
		if (fadeInOverride > 0.0f) {
			FadeInImage(bgImage, fadeInOverride);
			yield return new WaitForSeconds(fadeInOverride);
		}
		else {
			FadeInImage(bgImage, bgImageFadeInTime);
			yield return new WaitForSeconds(bgImageFadeInTime + 0.5f);
		}

		statTopDivider.enabled = true;
		// Each row is revealed by reactivating its parent object, which ResetStats deactivated.
		stats["title"].transform.parent.gameObject.SetActive(true);
		stats["title"].text = gameWon? TextManager.GetUIText("bossRoom-victory") : TextManager.GetUIText("deathSummary-title");
		statBotDivider.enabled = true;
		yield return waitForDisplayDelay;

		stats["stage"].transform.parent.gameObject.SetActive(true);
		
		// Prestige Indicators
		string tempStageStr = GameController.CurrentStageStr;

		// Cross for Hard Mode Start
		if (GameController.startingDifficulty > 0) {
			tempStageStr = "+ " + tempStageStr;
		}
		// Star for Defeated Super Sura
		if (RunData.superSuraDefeated) {
			tempStageStr = "★ " + tempStageStr;
		}

		stats["stage"].text = tempStageStr;
		yield return waitForDisplayDelay;

		stats["plat"].transform.parent.gameObject.SetActive(true);
		stats["plat"].text = GameController.totalPlat.ToString();
		yield return waitForDisplayDelay;

		stats["time"].transform.parent.gameObject.SetActive(true);
		stats["time"].text = Globals.TimeToString(GameController.totalTime);
		yield return waitForDisplayDelay;

		// Breakdown on Boss Rush
		if (Level.isBossRushMode) {
			stats["breakTitle"].transform.parent.gameObject.SetActive(true);
			stats["breakValue"].transform.parent.gameObject.SetActive(true);
			stats["breakTitle"].text = string.Empty;
			stats["breakValue"].text = string.Empty;
			yield return waitForShortDelay;
			
			for (int i = 0; i < RunData.timestampList.Count; i++) {
				stats["breakTitle"].text += (i + 1).ToString() + ". " + RunData.timestampList[i].First + "\n";
				stats["breakValue"].text += RunData.timestampList[i].Second + "\n";
				yield return waitForShortDelay;
			}
		}

		playerRefs[0].LoadPlayer(GameController.playerScripts[0], gameWon);
		yield return waitForDisplayDelay;
		playerRefs[1].LoadPlayer(GameController.playerScripts[1], gameWon);
		yield return waitForDisplayDelay;

		// The prompt sprites follow the input scheme of the first active player.
		confirmButtonImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Confirm");
		FadeInImage(confirmButtonImage, 0.5f);
		stats["confirm"].transform.parent.gameObject.SetActive(true);
		yield return waitForDisplayDelay;

		if (!inCreditsScene) {
			cancelButtonImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Cancel");
			FadeInImage(cancelButtonImage, 0.5f);
			stats["cancel"].transform.parent.gameObject.SetActive(true);
			yield return waitForDisplayDelay;
		}

		// 0 means still waiting, 1 means confirm and 2 means cancel. Every active player is
		// checked each frame, the first press found wins, and yield null waits one frame before
		// checking again.
		int optionSelected = 0;
		while (optionSelected == 0) {
			foreach (Player p in GameController.activePlayers) {
				if (p == null) {
					continue;
				}
				else if (p.inputDevice.GetButtonDown("Confirm")) {
					optionSelected = 1;
					break;
				}
				else if (!inCreditsScene && p.inputDevice.GetButtonDown("Cancel")) {
					optionSelected = 2;
					break;
				}
			}
			yield return null;
		}
		Deactivate(1.0f);
		
		// Back to Title
		if (optionSelected == 2) {
			GameController.LoadLevel("TitleScreen");
		}

		// Return to Player Room
		else {
			if (inCreditsScene) {
				GameController.LoadLevel("Epilogue");
			}
			else {
				GameController.LoadLevel("PlayerRoom");
			}
		}

		// The screen is reset after the level load request so it is ready for the next Activate.
		ResetStats();
		GameController.ClearLevelStats(true);
		playerRefs[0].SetVisible(false);
		playerRefs[1].SetVisible(false);
		yield break;
	}

	// Common Subroutine
	private void FadeInImage(Image img, float fadeInTime = 1.0f) {
		// Alpha is dropped to near zero before enabling, so CrossFadeAlpha fades from invisible.
		// Its ignoreTimeScale argument is true, so the fade also runs when timeScale is zero.
		img.canvasRenderer.SetAlpha(0.01f);
		img.enabled = true;
		img.CrossFadeAlpha(1f, fadeInTime, true);
	}
	
	/// <summary>
	/// Only the stage, plat and time values are cleared here, because the coroutine rewrites the
	/// title and breakdown each run. Every row is then hidden.
	/// </summary>
	private void ResetStats() {
		stats["stage"].text = string.Empty;
		stats["plat"].text = string.Empty;
		stats["time"].text = string.Empty;

		foreach (Text text in stats.Values) {
			text.transform.parent.gameObject.SetActive(false);
		}
		inCreditsScene = false;
	}
	#endregion
}
