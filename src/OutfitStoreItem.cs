/*
 * Shop entry that sells an outfit for platinum. Start shows the outfit's palette, name and
 * description, or sells the slot out at once if the ID is not in the outfit dictionary. Buy checks
 * the wallet, withdraws the cost, unlocks and saves the outfit, sends a notice and an achievement
 * unlock, then sells out. The first purchase after any store item's Awake also spawns the wardrobe
 * NPC, while Sellout marks the slot sold, updates the merchant's counters and destroys this
 * component.
 */
using UnityEngine;

public class OutfitStoreItem : StoreItem
{
	#region Constructor
	public OutfitStoreItem()
	{
	}
	#endregion

	#region Custom Vars
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			// Loaded from the bundle on first access and cached in the static field after that.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/OutfitStoreItem.prefab"));
		}
	}
	public Sprite soldOutSprite;
	public Sprite mannequinSprite;
	public static bool wardSpawned = false;
	public OutfitMerchantNpc outfitMerchant;

	[HideInInspector]
	public string outfitID;
	#endregion

	public override void Awake()
	{
		base.Awake();

		// The flag is static and shared, so any store item's Awake lets the next purchase spawn
		// the ward again.
		wardSpawned = false;
	}

	public override void Start()
	{
		base.Start();

		overheadPromptHeight = 2.75f;

		if (Outfit.OutfitDict.ContainsKey(outfitID))
		{
			itemSpriteRenderer.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[outfitID].outfitColorIndex);
			itemText.text = TextManager.GetOutfitName(outfitID);
			descText.text = Outfit.OutfitDict[outfitID].GetDescription(false);
		}
		else
		{
			itemText.text = string.Empty;
			Sellout();
		}
	}

	public void Sellout()
	{
		priceMarker.SetText("x");
		itemBGSpriteRenderer.sprite = soldOutSprite;
        Destroy(itemSpriteRenderer.gameObject);
        Destroy(promptTrigger.gameObject);

        // Every sellout counts both merchant counters down, whether it comes from a purchase or
        // from an unknown ID at Start. When the available count reaches zero or below, the
        // merchant is flagged as having none.
        if(outfitMerchant != null)
		{
			outfitMerchant.availableOutfitCount--;
			outfitMerchant.outfitsOnSaleCount--;

			if(outfitMerchant.availableOutfitCount <= 0)
			{
				outfitMerchant.noOutfitsAvailable = true;
			}
		}

        // Only this component is destroyed, so the sold-out background and the price marker stay
        // visible.
        Destroy(this);
	}

	public override bool Buy(Player player)
	{
		// A missing wallet makes the purchase fail silently, while too low a balance plays an
		// error sound and a No emote from the NPC, if one is set.
		if (Player.platWallet == null)
		{
			return false;
		}
		else if (Player.platWallet.balance < Cost)
		{
			SoundManager.PlayAudio("MenuError");
			if (parentNpc != null)
			{
				parentNpc.PlayEmote(EmoteType.No);
			}
			return false;
		}

		SoundManager.PlayAudio("MenuBuy");
		Player.platWallet.Withdraw(Cost);

		Outfit.UnlockOutfit(outfitID, true);

		GameDataManager.Save();

		GameController.unlockNotifier.Notify(outfitID, UnlockNotifier.NoticeType.Outfit);

		AchievementManager.UnlockAchievement(Achievement.UnlockAllOutfits);

		// Prompt and info panel are cleared before Sellout destroys the prompt trigger.
		CurrentOverheadPrompt = null;
		ToggleItemInfo(false);

		Sellout();

		if (!wardSpawned)
		{
			wardSpawned = true;
			SpawnWard();
        }

        return true;
	}

	public static void SpawnWard()
	{
		// Fixed world point where the teleport effect, the wardrobe NPC and a circle attack at
		// twice normal scale appear, and the attack is destroyed after 0.25 seconds.
		var effectPosition = new Vector2(21.75f, 27.5f);
		PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").
			Play(effectPosition);

		Globals.ChaosInst<WardrobeNpc>(WardrobeNpc.Prefab, null, effectPosition);

		var atk = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, effectPosition);

		atk.SetAttackInfo("Player", Player.ShootFireball.staticID, 1);
		atk.transform.localScale = Vector3.one * 2f;
		Destroy(atk.gameObject, 0.25f);
	}
}
