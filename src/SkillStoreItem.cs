/*
 * A store card that sells one skill. It does nothing until a player comes within rollRadius. It
 * then picks a skill ID, trying the locked pool for platinum cards, then a chaos spell or an
 * empowered copy of a held skill, then the loot table. Initialize sets the icon, text, price and
 * border, adds the card to currentSkills and raises spawnEventHandlers so listeners can change its
 * cost. The static ID list keeps cards from repeating a skill until ResetSpawnedSkills clears it.
 * Buy charges platinum or the normal currency, grants the skill and destroys the card; a platinum
 * sale also leaves a replacement card behind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillStoreItem : StoreItem
{
	static int signatureCost = 50;
	static int empoweredBaseCost = 100;
	static int empoweredCostIncrease = 50;
	static float ownedEmpowerChance = 0.45f;
	public static int empoweredBuyCount;

	static int chaosLoopReq = 1;
	static float chaosChance = 0.35f;
	static float winItemChance = 0.75f;

	static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			// The prefab is loaded on first use and cached.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/SkillStoreItem.prefab"));
		}
	}

	public delegate void SpawnEventHandler(SkillStoreItem item);
	public static SpawnEventHandler spawnEventHandlers;

	public string skillID = string.Empty;
	
	bool initialized;
	bool lockedSkillSelected;
	public float rollRadius;
	bool inRange;
	public bool signatureOnly;
	public bool isEmpowered;
	public bool ignoreEmpoweredReqs;
	public bool isShufflerItem;
	bool isOwnedEmpowered;
	bool isChaosSpell;

	public SpriteRenderer standardSR, empoweredSR, sigSR;
	Color newSkillColor = new Color(0, 0.72f, 1);
	List<string> empIDList = new List<string>();

	/// <summary>
	/// Every skill ID chosen since the last reset; rolls skip these IDs so that open cards do not
	/// repeat a skill.
	/// </summary>
	static List<string> currentSkillIDs = new List<string>();
	public static List<SkillStoreItem> currentSkills = new List<SkillStoreItem>();
	/// <summary>
	/// Set when a shuffler card chooses a chaos spell, so later shuffler cards bypass the empowered
	/// rules.
	/// </summary>
	static bool shufflerHasChaos;

	public static bool tomiSpawned;
	public static bool audioPlayed;

	public static void ResetSpawnedSkills()
	{
		currentSkillIDs.Clear();
		currentSkills.Clear();
		tomiSpawned = false;
		audioPlayed = false;
		shufflerHasChaos = false;
	}

	public override void Start()
	{
		base.Start();

		// Makes the background 1.12 times the width of the description text.
		if (descText != null && canvasBG != null)
			canvasBG.transform.localScale = new Vector3((descText.transform.localScale.x * 1.12f), canvasBG.transform.localScale.y, 1);
	}

	public override void Update()
	{
		base.Update();

		// An initialized card skips the in-range check and the skill roll.
		if (initialized)
		{
			return;
		}

		// Check if we're within range of a player
		if (!inRange)
		{
			// inRange latches once any player is close enough, and the roll happens on the next
			// frame.
			foreach (Player player in GameController.activePlayers)
			{
				if (rollRadius >= Vector2.Distance(transform.position, player.transform.position))
				{
					inRange = true;
					break;
				}
			}
		}
		else
		{
			// We're now ready to spawn a skill for sale
			if (skillID != string.Empty)
			{
				Initialize();
				return;
			}

			// Get spawn ID
			if (usePlatinumCost && SetSkillIDFromList(true))
			{
				lockedSkillSelected = true;
			}
			if (!lockedSkillSelected && SetSkillIDFromList())
			{
				// Only cards rolled the normal way can go on sale.
				isOnSale = Random.value < saleChance;
			}

			// Failsafe
			if (skillID != string.Empty)
			{
				Initialize();
				return;
			}

			// Destroy?
			priceMarker.SetText("x");
			Destroy(gameObject);
		}
	}

	bool SetSkillIDFromList(bool locked = false)
	{
		// Secondary shuffler check
		if (isShufflerItem)
		{
			ignoreEmpoweredReqs = shufflerHasChaos;
		}

		// Empowered on track 1?
		if (isEmpowered && !ignoreEmpoweredReqs)
		{
			empIDList.Clear();

			// --- See if it's a chaos spell on track 1 --- //
			if ((Inventory.EitherPlayerHasItem(PlayerWinItem.staticID) && Random.value < winItemChance)
				|| GameController.loopCount >= chaosLoopReq && Random.value < chaosChance)
			{
				empIDList = new List<string>(LootManager.chaosSkillList);
				// The list is walked backwards so RemoveAt keeps the remaining indices valid; it
				// drops skills that fail CheckSkillDataEntry or are already on offer.
				for (int i = empIDList.Count - 1; i >= 0; i--)
				{
					if (!GameDataManager.gameData.CheckSkillDataEntry(empIDList[i]) || currentSkillIDs.Contains(empIDList[i]))
						empIDList.RemoveAt(i);
				}

				// Don't sell skill if the player already has it
				foreach (Player player in GameController.activePlayers)
				{
					if (player == null || player.assignedSkills == null)
						continue;

					foreach (Player.SkillState skill in player.assignedSkills)
					{
						if (skill == null)
							continue;

						empIDList.Remove(skill.skillID);
					}

					if (player.stockSkill != null)
						empIDList.Remove(player.stockSkill.skillID);
				}

				// Choose a chaos skill?
				if (empIDList.Count > 0)
				{
					isChaosSpell = true;
					skillID = empIDList[Random.Range(0, empIDList.Count)];

					// Shuffler checks
					if (isShufflerItem)
						shufflerHasChaos = true;
				}
			}

			// --- Else, see if we should empower one of the held skills --- //
			if (!isChaosSpell && !isShufflerItem && Random.value < ownedEmpowerChance)
			{
				foreach (Player player in GameController.activePlayers)
				{
					if (player == null || player.assignedSkills == null)
						continue;

					foreach (Player.SkillState skill in player.assignedSkills)
					{
						if (skill == null)
							continue;

						if (!skill.IsEmpowered && !currentSkillIDs.Contains(skill.skillID))
							empIDList.Add(skill.skillID);
					}

					if (player.stockSkill != null && !player.stockSkill.IsEmpowered && !currentSkillIDs.Contains(player.stockSkill.skillID))
						empIDList.Add(player.stockSkill.skillID);
				}

				if (empIDList.Count > 0)
				{
					isOwnedEmpowered = true;
					skillID = empIDList[Random.Range(0, empIDList.Count)];
				}
			}
		}

		// The loot table is the fallback whenever no empowered path picked a skill.
		if (skillID == string.Empty)
			skillID = LootManager.GetSkillID(locked, signatureOnly);
		// If no signature skill is left, the card becomes a normal card and rolls again with true
		// as the first argument.
		if (signatureOnly && skillID == string.Empty)
		{
			// No sigs left... sell an empowered instead
			signatureOnly = false;
			skillID = LootManager.GetSkillID(true);
		}

		// External checks
		if (skillID != string.Empty)
		{
			// Recording the ID here keeps later cards from rolling the same skill.
			currentSkillIDs.Add(skillID);
			return true;
		}
		else
			return false;
	}

	public override bool Buy(Player player)
	{
		// Sales via Tomi
		if (usePlatinumCost)
		{
			// Not enough plat?
			if (Player.platWallet.balance < Cost)
			{
				SoundManager.PlayAudio("MenuError");

				if (parentNpc != null)
					parentNpc.PlayEmote(EmoteType.No);
				return false;
			}

			// Withdraw
			Player.platWallet.Withdraw(Cost);
			SoundManager.PlayAudio("MenuBuy");
			// Clearing the prompt and marking the price stops any further purchase of this card.
			CurrentOverheadPrompt = null;
			priceMarker.SetText("x");

			// Give skill
			player.HandleSkillUnlock(skillID, signatureOnly);

			// Tomi poof
			if (!tomiSpawned)
			{
				tomiSpawned = true;
				SpawnTomi();
			}

			// Replace this card with a new one from Tomi's pool
			var card = Globals.ChaosInst<SkillStoreItem>(Prefab, transform.parent, transform.position);
			card.usePlatinumCost = true;
			card.signatureOnly = signatureOnly;
			card.parentNpc = parentNpc;

			Destroy(priceMarker.gameObject);
		}
		else
		{
			// base.Buy handles payment, and a failed payment returns false before anything
			// changes.
			if (!base.Buy(player))
				return false;

			// Standard sales
			player.PickUpSkill(skillID, false, isEmpowered);

			RunData.reqSkillStoreFound = true;
		}

		// Voiceover for first store buy
		if (!audioPlayed && !disablePriceMarker)
		{
			audioPlayed = true;
			SoundManager.PlayAudio("Virtuoso0");
		}

		if (parentNpc != null)
			parentNpc.PlayDefaultEmote();

		// Destroy component gameobject
		Destroy(gameObject);
		return true;
	}

	public void Initialize()
	{
		if (skillID == string.Empty)
			return;

		itemSpriteRenderer.sprite = IconManager.GetSkillIcon(skillID);
		itemText.text = TextManager.GetSkillName(skillID);
		descText.text = TextManager.GetSkillDescription(skillID, false, true);
		overheadPromptHeight = 2.5f;

		// Specify for empowered skills
		if (isEmpowered)
		{
			// Chaos spells cost their list price and owned-skill empowerments a flat 100; any
			// other empowered skill costs its list price plus 50, so a list price of 80 gives 130.
			if (isChaosSpell)
				costStat.Initialize(LootManager.GetPrice(skillID), true);
			else if (isOwnedEmpowered)
				costStat.Initialize(empoweredBaseCost, true);
			else
				costStat.Initialize(LootManager.GetPrice(skillID) + empoweredCostIncrease, true);
			topText.text = string.Empty;
			topText.color = newSkillColor;
		}
		// Specify for sale skills
		else if (isOnSale)
		{
			costStat.Initialize(LootManager.GetPrice(skillID), true);
			costStat.AddMod(StoreItem.SaleMod);
			topText.text = TextManager.GetUIText("storeItem-sale");
			topText.color = saleColor;
		}
		else
		{
			costStat.Initialize(LootManager.GetPrice(skillID), true);
			topText.text = string.Empty;
		}

		// Platinum cost?
		if (usePlatinumCost)
		{
			// The platinum price replaces any price set above: 50 for signature cards, otherwise
			// the platinum price with a minimum of 10. A platinum card without a locked skill is
			// destroyed here.
			costStat.Initialize(signatureOnly ? signatureCost : Mathf.Max(10, LootManager.GetPlatPrice(skillID)), true);
			if (!lockedSkillSelected)
			{
				CurrentOverheadPrompt = null;
				priceMarker.SetText("x");
				Destroy(gameObject);
				return;
			}
		}

		// Set card border sprite
		SetCardSprite();
		priceMarker.SetText(Cost.ToString());

		initialized = true;
		// The card is listed and announced only after its price is set, so discount listeners
		// change the final cost.
		currentSkills.Add(this);
		AnnounceSpawnEvent();
	}

	void SetCardSprite()
	{
		// Only one border is enabled, and signature wins over empowered.
		if (signatureOnly)
			sigSR.enabled = true;
		else if (isEmpowered)
			empoweredSR.enabled = true;
		else
			standardSR.enabled = true;
	}

	public void AnnounceSpawnEvent()
	{
		if (spawnEventHandlers != null)
			spawnEventHandlers(this);
	}

	public static void SpawnTomi()
	{
		Vector2 pos = new Vector2(14, 8);

		PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(pos);
		Globals.ChaosInst<SpellBookNpc>(SpellBookNpc.Prefab, null, pos);

		// A circle attack tagged as the player's fireball, doubled in scale, appears at the
		// teleport point and is destroyed after 0.25 seconds.
		var att = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, pos);
		att.SetAttackInfo("Player", Player.ShootFireball.staticID);
		att.transform.localScale = Vector3.one * 2;
		Destroy(att.gameObject, 0.25f);
	}
}
