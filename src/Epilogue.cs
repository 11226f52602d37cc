/*
 * Builds the epilogue museum from the winning player's run data. Start fills the outfit, relic,
 * spell, painting, spell-room, relic-room, co-op and clock displays; when there is no winner data
 * the scene is left as authored. Update waits until loading has finished and players exist, then
 * starts the wake-up dialog sequence and assigns a fixed spell loadout, and it disables itself
 * once that sequence completes. The loaders share the tempTrans, tempSR and tempCount scratch
 * fields, each overwriting what the previous one left.
 */
using System.Collections;
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.UI;

public class Epilogue : MonoBehaviour
{
	private PlayerRunData winnerData;

	public Transform outfitSpriteTrans;

	public Transform relicSpriteTrans;

	public Transform startBasicSpriteTrans;

	public Transform startDashSpriteTrans;

	public Transform startStandardSpriteTrans;

	public Transform startSigntaureSpriteTrans;

	private Transform tempTrans;

	private SpriteRenderer tempSR;

	private int tempCount;

	public Sprite paintingCoveredSprite;

	public SpriteRenderer[] npcPaintingSprites;

	public Sprite spellCoveredSprite;

	public SpriteRenderer[] spellRoomGlassSprites;

	public SpriteRenderer[] spellRoomIconSprites;

	/// <summary>
	/// Set from the length of the glass-sprite array in LoadSpellRoom.
	/// </summary>
	private int spellRoomCount;

	/// <summary>
	/// Matches the podium children Relic0 through Relic11 that LoadRelicRoom looks up.
	/// </summary>
	private int relicRoomCount = 12;

	/// <summary>
	/// LoadRelicRoom replaces any assigned array with fresh lookups.
	/// </summary>
	public Transform[] relicRoomTrans;

	public Transform otherStatuesTrans;

	public Transform otherDataTrans;

	public Transform otherOutfitSpriteTrans;

	public Transform otherRelicSpriteTrans;

	public Transform otherSignatureSpriteTrans;

	public Npc epilogueWorkerNpc;

	private bool wakeUpEventDone;

	private bool wakeUpEventStarted;

	private void Start()
	{
		winnerData = RunData.GetWinnerData();
		if (!(winnerData == null))
		{
			LoadStartOutfit();
			LoadStartRelic();
			LoadStartSpells();
			LoadNpcSprites();
			LoadSpellRoom();
			LoadRelicRoom();
			LoadCoopRoom(RunData.GetOtherData(winnerData.playerID));
			SetRunTimeClock();
		}
	}

	private void Update()
	{
		if (wakeUpEventDone)
		{
			base.enabled = false;
			return;
		}
		// The started flag makes this branch run once; the players' spells are assigned in the
		// same frame the coroutine starts.
		if (!wakeUpEventStarted && !LoadingScreen.loading && GameController.activePlayers.Length > 0)
		{
			wakeUpEventStarted = true;
			StartCoroutine(WakeUpPlayers());
			LoadPlayerMuseumSpells();
		}
	}

	private IEnumerator WakeUpPlayers()
	{
		// The first player triggers both worker dialogs for everyone.
		Player activePlayer = GameController.activePlayers[0];
		GameController.PauseAllPlayers();
		Player[] activePlayers = GameController.activePlayers;
		foreach (Player player in activePlayers)
		{
			// Normalized time 1 shows the last frame of DeadDown, so players appear already lying
			// down.
			player.anim.Play("DeadDown", -1, 1f);
		}
		yield return new WaitForSeconds(1f);
		epilogueWorkerNpc.myDialogID = "MuseumWorkerEpilogue-Landing0";
		epilogueWorkerNpc.ForcePlayerActivation(activePlayer);
		// The frame skip gives the dialog a chance to begin before dialogInProgress is polled.
		yield return null;
		while (DialogManager.dialogInProgress)
		{
			yield return null;
		}
		Animator playerAnim = null;
		Player[] array = GameController.activePlayers;
		foreach (Player player2 in array)
		{
			player2.anim.Play("GetUp", -1, 0f);
			// Only the last player's animator is kept, and the wait below tracks just that one.
			playerAnim = player2.anim;
		}
		yield return null;
		while (playerAnim != null && !playerAnim.AnimPlayed())
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.33f);
		epilogueWorkerNpc.myDialogID = "MuseumWorkerEpilogue-Landing1";
		epilogueWorkerNpc.enabled = true;
		epilogueWorkerNpc.ForcePlayerActivation(activePlayer);
		SoundManager.PlayEpilogueBGM();
		yield return null;
		while (DialogManager.dialogInProgress)
		{
			yield return null;
		}
		GameController.PauseAllPlayers(state: false);
		wakeUpEventDone = true;
	}

	private void SetRunTimeClock()
	{
		tempTrans = base.transform.Find("PlayerData/DigitalClock/Time");
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(GameController.lastTotalTime);
		// Each field is clamped and zero-padded to two digits; for example, 3725 s shows as 01, 02
		// and 05.
		tempTrans.Find("Hours").GetComponent<Text>().text = $"{Mathf.Clamp(timeSpan.Hours, 0, 99):D2}";
		tempTrans.Find("Minutes").GetComponent<Text>().text = $"{Mathf.Clamp(timeSpan.Minutes, 0, 59):D2}";
		tempTrans.Find("Seconds").GetComponent<Text>().text = $"{Mathf.Clamp(timeSpan.Seconds, 0, 59):D2}";
	}

	private void LoadPlayerMuseumSpells()
	{
		Player[] activePlayers = GameController.activePlayers;
		foreach (Player player in activePlayers)
		{
			if (!(player == null))
			{
				player.AssignSkillSlot(0, Player.WindSlashBasic.staticID);
				player.AssignSkillSlot(1, Player.DashState.staticID);
				player.AssignSkillSlot(2, Player.ShootFireArc.staticID);
				// Slot 3 receives the fireball with two extra flags that the other slots leave at
				// their defaults.
				player.AssignSkillSlot(3, Player.ShootFireball.staticID, true, true);
				player.lowerHUD.cooldownUI.RefreshEntries();
			}
		}
	}

	private void LoadStartOutfit()
	{
		if (!(outfitSpriteTrans == null))
		{
			tempSR = outfitSpriteTrans.GetComponent<SpriteRenderer>();
			if (!(tempSR == null) && Outfit.OutfitDict.ContainsKey(winnerData.startOutfit))
			{
				// Copying the material keeps the palette change off any other renderer that shares
				// the original material.
				tempSR.material = new Material(tempSR.material);
				tempSR.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[winnerData.startOutfit].outfitColorIndex);
				if (winnerData.outFitEnhanced)
				{
					Globals.ChaosInst<Transform>(TailorNpc.SparklePrefab, tempSR.transform, tempSR.transform.position + Vector3.up * 1.25f);
				}
			}
		}
	}

	private void LoadStartRelic()
	{
		LoadSprite(relicSpriteTrans, winnerData.startItem);
	}

	private void LoadStartSpells()
	{
		LoadSprite(startBasicSpriteTrans, winnerData.startSpellBasic, isItem: false);
		LoadSprite(startDashSpriteTrans, winnerData.startSpellDash, isItem: false);
		LoadSprite(startStandardSpriteTrans, winnerData.startSpellStandard, isItem: false);
		LoadSprite(startSigntaureSpriteTrans, winnerData.startSpellSignature, isItem: false);
	}

	/// <summary>
	/// Paintings are packed from slot 0 in the fixed order of these checks, and the rest show the
	/// covered sprite. For example, if only the item store and tailor were found, slot 0 gets the
	/// item merchant, slot 1 the tailor, and slots 2 onward are covered. The array needs a slot for
	/// each found flag, up to nine.
	/// </summary>
	private void LoadNpcSprites()
	{
		tempCount = 0;
		if (RunData.reqSkillStoreFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("SkillMerchantPainting");
			tempCount++;
		}
		if (RunData.reqItemStoreFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("ItemMerchantPainting");
			tempCount++;
		}
		if (RunData.miscCursedStoreFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("CursedMerchantPainting");
			tempCount++;
		}
		if (RunData.miscNurseRoomFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("DoctorPainting");
			tempCount++;
		}
		if (RunData.miscSlotsRoomFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("ShufflerPainting");
			tempCount++;
		}
		if (RunData.miscCollectorRoomFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("CollectorPainting");
			tempCount++;
		}
		if (RunData.miscTailorRoomFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("OutfitNPCPainting");
			tempCount++;
		}
		if (RunData.miscPinataRoomFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("PinataPainting");
			tempCount++;
		}
		if (RunData.miscBankerRoomFound)
		{
			npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("BankerPainting");
			tempCount++;
		}
		for (int i = tempCount; i < npcPaintingSprites.Length; i++)
		{
			npcPaintingSprites[i].sprite = paintingCoveredSprite;
		}
	}

	/// <summary>
	/// When a stock spell exists, the last case is reserved for it. For example, with 5 cases, 2
	/// end spells and a stock spell, cases 0 and 1 get spell icons, cases 2 and 3 are covered and
	/// their icons hidden, and case 4 shows the stock spell. An end list long enough to reach the
	/// last case overwrites the stock icon, and spells beyond the case count are not shown.
	/// </summary>
	private void LoadSpellRoom()
	{
		spellRoomCount = spellRoomGlassSprites.Length;
		bool hasStockSpell = winnerData.endSpellStock != string.Empty;
		int lastCaseIndex = spellRoomCount - 1;
		if (hasStockSpell)
		{
			spellRoomIconSprites[lastCaseIndex].sprite = IconManager.GetSkillIcon(winnerData.endSpellStock);
		}
		for (int i = 0; i < spellRoomCount; i++)
		{
			if (i < winnerData.endSpellList.Count)
			{
				spellRoomIconSprites[i].sprite = IconManager.GetSkillIcon(winnerData.endSpellList[i]);
			}
			else if (!hasStockSpell || i != lastCaseIndex)
			{
				spellRoomGlassSprites[i].sprite = spellCoveredSprite;
				spellRoomIconSprites[i].transform.parent.gameObject.SetActive(value: false);
			}
		}
	}

	private void LoadRelicRoom()
	{
		tempTrans = base.transform.Find("RelicRoom/Podium");
		if (!(tempTrans == null))
		{
			relicRoomTrans = new Transform[relicRoomCount];
			for (int i = 0; i < relicRoomCount; i++)
			{
				relicRoomTrans[i] = tempTrans.Find("Relic" + i + "/ItemIcon");
			}
			// Relics beyond the 12 podiums are not shown; podiums without a relic are hidden.
			tempCount = Mathf.Min(relicRoomCount, winnerData.endRelicList.Count);
			for (int j = 0; j < tempCount; j++)
			{
				LoadSprite(relicRoomTrans[j], winnerData.endRelicList[j]);
			}
			for (int k = tempCount; k < relicRoomCount; k++)
			{
				relicRoomTrans[k].parent.gameObject.SetActive(value: false);
			}
		}
	}

	private void LoadCoopRoom(PlayerRunData givenData)
	{
		// Without co-op or partner data, the partner panel is hidden and the statues remain;
		// otherwise the statues are hidden and the partner's outfit, signature spell and relic are
		// shown.
		if (!GameController.coopOn || givenData == null)
		{
			otherDataTrans.gameObject.SetActive(value: false);
			return;
		}
		otherStatuesTrans.gameObject.SetActive(value: false);
		tempSR = otherOutfitSpriteTrans.GetComponent<SpriteRenderer>();
		if (!(tempSR == null) && Outfit.OutfitDict.ContainsKey(givenData.startOutfit))
		{
			tempSR.material = new Material(tempSR.material);
			tempSR.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[givenData.startOutfit].outfitColorIndex);
			if (givenData.outFitEnhanced)
			{
				Globals.ChaosInst<Transform>(TailorNpc.SparklePrefab, tempSR.transform, tempSR.transform.position + Vector3.up * 1.25f);
			}
		}
		LoadSprite(otherSignatureSpriteTrans, givenData.startSpellSignature, isItem: false);
		LoadSprite(otherRelicSpriteTrans, givenData.startItem);
	}

	/// <summary>
	/// Does nothing when the transform is null or has no SpriteRenderer; isItem selects item icons
	/// over skill icons.
	/// </summary>
	private void LoadSprite(Transform givenTrans, string givenID, bool isItem = true)
	{
		if (!(givenTrans == null))
		{
			tempSR = givenTrans.GetComponent<SpriteRenderer>();
			if (!(tempSR == null))
			{
				tempSR.sprite = (isItem ? IconManager.GetItemIcon(givenID) : IconManager.GetSkillIcon(givenID));
			}
		}
	}
}
