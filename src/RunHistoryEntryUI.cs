/*
 * Fills one run-history panel from a RunHistoryEntry. LoadRefs finds every child widget under a
 * given panel transform and must run first; Load then writes the mode title, outfit palette,
 * stage, time, arcana, relics and run modifier icons; and Reset hides the stats and shows the
 * no-record text. It is a plain class owned by RunHistoryUI, which supplies the shared sprites and
 * colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RunHistoryEntryUI
{
	public void Load(RunHistoryEntry runEntry, RunHistoryUI runHistoryUI)
	{
		// Any other game mode leaves the title text as Reset left it.
		switch (runEntry.gameMode)
		{
		case GameMode.Standard:
			TextManager.AddUIRef("runHistoryUI-gameMode-standard", this.titleText, true);
			TextManager.trophyTextRefs.Add(TextManager.GetUITextRef(this.titleText));
			break;
		case GameMode.Speed:
			TextManager.AddUIRef("runHistoryUI-gameMode-speed", this.titleText, true);
			TextManager.trophyTextRefs.Add(TextManager.GetUITextRef(this.titleText));
			break;
		case GameMode.Endless:
			TextManager.AddUIRef("runHistoryUI-gameMode-endless", this.titleText, true);
			TextManager.trophyTextRefs.Add(TextManager.GetUITextRef(this.titleText));
			break;
		}
		// An unknown outfit ID keeps whatever palette and upgrade state the icon already had.
		if (Outfit.OutfitDict.ContainsKey(runEntry.outfitID))
		{
			this.outfitIcon.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[runEntry.outfitID].outfitColorIndex);
			this.outfitUpgradeObj.SetActive(runEntry.outfitUpgraded);
		}
		this.coopCrownImage.enabled = (runEntry.gameMode != GameMode.Speed && runEntry.coop);
		// Stage reads as global tier then stage: loopCount 0, tierCount 2 and stageCount 3 give
		// "3-3".
		this.stageText.text = (runEntry.loopCount * GameController.maxBaseTierCount + runEntry.tierCount + 1).ToString() + "-" + runEntry.stageCount.ToString();
		this.timeText.text = runEntry.timeText;
		for (int i = 0; i < this.arcanaIcons.Length; i++)
		{
			this.arcanaBGs[i].color = Color.white;
			// A non-null arcanaIDs must hold at least seven entries; empty slots get sprite 0 and
			// a grey background.
			if (runEntry.arcanaIDs == null || runEntry.arcanaIDs[i] == string.Empty || runEntry.arcanaIDs[i] == null)
			{
				this.arcanaBGs[i].sprite = runHistoryUI.arcanaSprites[0];
				this.arcanaBGs[i].color = RunHistoryUI.arcanaDisabledBGColor;
				this.arcanaIcons[i].enabled = false;
			}
			else
			{
				this.arcanaIcons[i].enabled = true;
				this.arcanaIcons[i].sprite = IconManager.GetSkillIcon(runEntry.arcanaIDs[i]);
				// arcanaTypes[i] picks the background sprite from RunHistoryUI.arcanaSprites.
				this.arcanaBGs[i].sprite = runHistoryUI.arcanaSprites[runEntry.arcanaTypes[i]];
			}
		}
		for (int j = 0; j < this.relicIcons.Length; j++)
		{
			// Each slot is cleared first so a cursed look from an earlier load does not carry
			// over.
			this.relicBGs[j].color = Color.clear;
			this.relicBGs[j].material.SetColor("_OutlineColor", Color.clear);
			this.relicIcons[j].enabled = true;
			// relicIDs must be non-null with at least twelve entries, and every filled ID must
			// exist in LootManager.completeItemDict.
			if (runEntry.relicIDs[j] == null || runEntry.relicIDs[j] == string.Empty)
			{
				this.relicIcons[j].enabled = false;
				this.relicBGs[j].material.SetColor("_OutlineColor", Color.clear);
				this.relicBGs[j].color = Color.clear;
			}
			else
			{
				this.relicIcons[j].sprite = IconManager.GetItemIcon(runEntry.relicIDs[j]);
				if (LootManager.completeItemDict[runEntry.relicIDs[j]].isCursed)
				{
					this.relicBGs[j].color = RunHistoryUI.cursedItemBGColor;
					this.relicBGs[j].material.SetColor("_OutlineColor", RunHistoryUI.cursedItemOutlineColor);
				}
			}
		}
		// Loop and speed modifiers are exclusive, so at most six indices are pushed, matching the
		// six icons.
		this.runModIndices.Clear();
		if (runEntry.loopMode)
		{
			this.runModIndices.Push(0);
		}
		else
		{
			if (runEntry.speedMode)
			{
				this.runModIndices.Push(1);
			}
		}
		if (runEntry.hardMode)
		{
			this.runModIndices.Push(2);
		}
		if (runEntry.extraGold)
		{
			this.runModIndices.Push(3);
		}
		if (runEntry.randomMode)
		{
			this.runModIndices.Push(4);
		}
		if (runEntry.floorLock)
		{
			this.runModIndices.Push(5);
		}
		if (runEntry.superSura)
		{
			this.runModIndices.Push(6);
		}
		// Popping reverses push order: loop and hard push 0 then 2, so runModIcons[0] gets sprite
		// 2 and runModIcons[1] gets sprite 0; the rest are hidden.
		for (int k = 0; k < this.runModIcons.Length; k++)
		{
			if (this.runModIndices.Count > 0)
			{
				this.runModIcons[k].sprite = runHistoryUI.runModSprites[this.runModIndices.Pop()];
				this.runModIcons[k].enabled = true;
			}
			else
			{
				this.runModIcons[k].enabled = false;
			}
		}
		this.statsObj.SetActive(true);
		this.trophyObj.SetActive(true);
		this.noRecordText.enabled = false;
		this.initialized = true;
	}

	public void Reset()
	{
		this.initialized = false;
		this.statsObj.SetActive(false);
		this.trophyObj.SetActive(false);
		this.noRecordText.enabled = true;
		this.titleText.text = TextManager.GetUIText("relicChestUI-selectionLockedTitle");
	}

	public void LoadRefs(Transform parentTrans)
	{
		if (parentTrans == null)
		{
			return;
		}
		this.statsObj = parentTrans.Find("Stats").gameObject;
		this.trophyObj = parentTrans.Find("Trophy").gameObject;
		this.titleText = parentTrans.Find("Trophy/TypeText").GetComponent<Text>();
		this.noRecordText = parentTrans.Find("NoRecordText").GetComponent<Text>();
		this.curTrans = parentTrans.Find("Stats/Outfit");
		this.outfitIcon = this.curTrans.Find("OutfitIcon").GetComponent<Image>();
		// A per-panel material copy keeps the palette index from affecting other icons sharing the
		// material.
		this.outfitIcon.material = new Material(this.outfitIcon.material);
		this.outfitUpgradeObj = this.curTrans.Find("OutfitUpgradeImage").gameObject;
		this.coopCrownImage = this.curTrans.Find("CoopCrown").GetComponent<Image>();
		this.curTrans = parentTrans.Find("Stats/Arcana");
		// Finds Arcana0 through Arcana6.
		for (int i = 0; i < this.arcanaBGs.Length; i++)
		{
			this.arcanaBGs[i] = this.curTrans.Find("Arcana" + i).GetComponent<Image>();
			this.arcanaIcons[i] = this.arcanaBGs[i].transform.Find("ArcanaIcon").GetComponent<Image>();
		}
		this.curTrans = parentTrans.Find("Stats/Relic");
		for (int j = 0; j < this.relicBGs.Length; j++)
		{
			this.relicBGs[j] = this.curTrans.Find("Relic" + j).GetComponent<Image>();
			// Copied for the same reason, so each relic's outline colour stays separate.
			this.relicBGs[j].material = new Material(this.relicBGs[j].material);
			this.relicIcons[j] = this.relicBGs[j].transform.Find("RelicIcon").GetComponent<Image>();
		}
		this.timeText = parentTrans.Find("Stats/Time/TimeText").GetComponent<Text>();
		this.stageText = parentTrans.Find("Stats/Stage/StageText").GetComponent<Text>();
		this.curTrans = parentTrans.Find("Stats/RunMods");
		for (int k = 0; k < this.runModIcons.Length; k++)
		{
			// Icons are bound in reverse, so runModIcons[0] is RunMod5; with the stack order this
			// places the first-pushed modifier last filled.
			this.runModIcons[k] = this.curTrans.Find("RunMod" + (this.runModIcons.Length - 1 - k) + "/RunModIcon").GetComponent<Image>();
		}
		this.newRecordMarker = parentTrans.Find("NewRecordMarker").GetComponent<Image>();
		this.newRecordMarker.enabled = false;
	}

	public GameMode gameMode;

	public GameObject statsObj;

	public GameObject trophyObj;

	public Text titleText;

	public Text noRecordText;

	public Image[] arcanaIcons = new Image[7];

	public Image[] arcanaBGs = new Image[7];

	public Image[] relicIcons = new Image[12];

	public Image[] relicBGs = new Image[12];

	public Image outfitIcon;

	public GameObject outfitUpgradeObj;

	public Image coopCrownImage;

	public Text stageText;

	public Text timeText;

	public Image newRecordMarker;

	public Image[] runModIcons = new Image[6];

	private Stack<int> runModIndices = new Stack<int>();

	public Transform curTrans;

	public bool initialized;
}
