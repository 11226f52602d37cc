/*
 * Builds the outfit catalog and puts one outfit's stat modifiers on and off a player. A static
 * dictionary is built on first read from OutfitList; saved data is then pulled and the Hope and
 * Patience entries are set to base or enhanced variants. SetEquipStatus stores the player and
 * passes every OutfitModStat to it through SetMods. A leveling outfit also subscribes to the
 * player's kill event and raises its modifiers on each qualifying kill. The entry under normalID
 * is a shared outfit whose mods HandleNOutfit copies from another available outfit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Outfit
{
	public string outfitID;
	public int outfitColorIndex;
	public List<OutfitModStat> modList = new List<OutfitModStat>();

	private string description;

	/// <summary>
	/// Scratch slot written only inside the loop in OnEnemyDefeat; its value between calls means
	/// nothing.
	/// </summary>
	private NumVarStatMod currentMod;

	public Player parentPlayer;

	public bool unlocked;

	public bool useLeveling;

	/// <summary>
	/// Holds the same NumVarStatMod objects that the modList entries own, not copies, so raising a
	/// value here changes what those entries apply to the player.
	/// </summary>
	public List<NumVarStatMod> lvlModList = new List<NumVarStatMod>();

	/// <summary>
	/// Added to each level modifier per qualifying kill. If levelModStat's current value were 0.5,
	/// a modifier starting at -0.5 would reach 0 after 200 kills and the +0.5 cap after 400.
	/// </summary>
	public float levelModInc = 0.0025f;

	/// <summary>
	/// Its current value is the bound for leveling: modifiers start at its negative and are clamped
	/// between its negative and itself.
	/// </summary>
	public SyncedNumVarStat levelModStat = new SyncedNumVarStat(0.5f);

	private static string lvlStr = "Level";

	private static Outfit _savileOutfit;

	private static Dictionary<string, Outfit> outfitDict;

	/// <summary>
	/// Must stay above normalOutfit, because static initializers run in textual order and
	/// normalOutfit's constructor reads this value.
	/// </summary>
	public static string normalID = ElementType.Chaos.ToString();

	/// <summary>
	/// Not in OutfitList; it enters the dictionary only through SetNormal, HandleNOutfit or
	/// UpdateStarterOutfits, and UpdateStarterOutfits adds it only when the key is already present.
	/// </summary>
	public static Outfit normalOutfit = new Outfit(Outfit.normalID, 24, new List<OutfitModStat>(), true, false);

	private static List<Outfit> outfitList;

	public static Outfit baseHope = new Outfit("Hope", 0, new List<OutfitModStat>
	{
		new OutfitModStat(OutfitModStat.OutfitModType.None, 0f, 0f, 0f, false)
	}, true, false);

	public static Outfit basePatience = new Outfit("Patience", 11, new List<OutfitModStat>
	{
		new OutfitModStat(OutfitModStat.OutfitModType.None, 0f, 0f, 0f, false)
	}, true, false);

	/// <summary>
	/// The enhanced variants reuse the base starters' IDs and are never in OutfitList;
	/// UpdateStarterOutfits puts them into the dictionary under those IDs.
	/// </summary>
	public static Outfit enhancedHope = new Outfit("Hope", 0, new List<OutfitModStat>
	{
		new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, 0.05f, 0f, false),
		new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0f, 0.1f, 0f, false),
		new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0f, 0.05f, 0f, false),
		new OutfitModStat(OutfitModStat.OutfitModType.CritChance, 0.05f, 0f, 0f, false)
	}, true, false);

	public static Outfit enhancedPatience = new Outfit("Patience", 11, new List<OutfitModStat>
	{
		new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, 0.05f, 0f, false),
		new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0f, 0.1f, 0f, false),
		new OutfitModStat(OutfitModStat.OutfitModType.Armor, 0.05f, 0f, 0f, false),
		new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.05f, 0f, 0f, false)
	}, true, false);

	/// <summary>
	/// Built on first read and then kept. It is locked and not in OutfitList, so dictionary lookups
	/// never find it.
	/// </summary>
	public static Outfit SavileOutfit
	{
		get
		{
			if (Outfit._savileOutfit == null)
			{
				string newID = "Savile";
				int newColorIndex = 0;
				List<OutfitModStat> list = new List<OutfitModStat>();
				list.Add(new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, 0.05f, 0f, false));
				list.Add(new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0f, 0.1f, 0f, false));
				list.Add(new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.05f, 0f, 0f, false));
				list.Add(new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0f, -0.1f, 0f, false));
				Outfit._savileOutfit = new Outfit(newID, newColorIndex, list, false, false);
			}
			return Outfit._savileOutfit;
		}
	}

	public Outfit(string newID, int newColorIndex, List<OutfitModStat> newModList, bool isUnlocked = false, bool isLeveling = false)
	{
		this.outfitID = newID;
		this.outfitColorIndex = newColorIndex;
		this.modList = newModList;
		this.unlocked = isUnlocked;
		this.useLeveling = isLeveling;
	}

	/// <summary>
	/// Builds a fresh OutfitModStat for each entry, so the copy's modifiers can change without
	/// touching the source. Besides the mods, only the ID, color index and unlock flag are carried
	/// over.
	/// </summary>
	public Outfit(Outfit givenOutfit)
	{
		this.outfitID = givenOutfit.outfitID;
		this.outfitColorIndex = givenOutfit.outfitColorIndex;
		this.modList = new List<OutfitModStat>();
		for (int i = 0; i < givenOutfit.modList.Count; i++)
		{
			this.modList.Add(new OutfitModStat(givenOutfit.modList[i]));
		}
		this.unlocked = givenOutfit.unlocked;
	}

	/// <summary>
	/// parentPlayer is set first because SetMods reads it. For a leveling outfit p must not be
	/// null, since its event list is used directly.
	/// </summary>
	public void SetEquipStatus(Player p, bool status)
	{
		this.parentPlayer = p;
		if (this.useLeveling)
		{
			this.lvlModList.Clear();
			this.levelModStat.Reset();
			// The handler is removed before it can be re-added, so repeated equips never stack
			// subscriptions.
			this.parentPlayer.absEnemyKillEventHandlers -= this.OnEnemyDefeat;
			if (status)
			{
				this.parentPlayer.absEnemyKillEventHandlers += this.OnEnemyDefeat;
				for (int i = 0; i < this.modList.Count; i++)
				{
					if (this.modList[i].hasAddValue)
					{
						// Overwrites the constructed value with the negative of the cap. For
						// example, the Level outfit's -0.5 entries become
						// -levelModStat.CurrentValue.
						this.modList[i].addModifier.modValue = -this.levelModStat.CurrentValue;
						this.lvlModList.Add(this.modList[i].addModifier);
					}
					if (this.modList[i].hasMultiValue)
					{
						this.modList[i].multiModifier.modValue = -this.levelModStat.CurrentValue;
						this.lvlModList.Add(this.modList[i].multiModifier);
					}
				}
			}
		}
		// Runs while the player is still set so removal can reach the player's stats; parentPlayer
		// is cleared only afterwards.
		this.SetMods(status, true);
		if (!status)
		{
			this.parentPlayer = null;
		}
	}

	/// <summary>
	/// Forwards to every entry. With no parentPlayer, the base SetModStatus returns early and
	/// applies nothing.
	/// </summary>
	public void SetMods(bool status, bool OnEquip)
	{
		for (int i = 0; i < this.modList.Count; i++)
		{
			this.modList[i].SetModStatus(this.parentPlayer, status, OnEquip);
		}
	}

	/// <summary>
	/// Appends a newline after each entry's text, so an entry with empty text, such as
	/// AllowUpgrade, still adds a blank line. Returns empty when modList is null or empty.
	/// </summary>
	public string GetDescription(bool addExtra = false)
	{
		this.description = string.Empty;
		if (this.modList != null)
		{
			foreach (OutfitModStat current in this.modList)
			{
				this.description = this.description + current.GetDescription(addExtra) + "\n";
			}
		}
		return this.description;
	}

	/// <summary>
	/// Ignores non-enemies, Blobs, and summoned or summoner-owned enemies. Each level modifier is
	/// clamped, so once it reaches the cap further kills change nothing. The mods are reapplied
	/// with allowUpdate false, so Health's current value is not reset on every kill.
	/// </summary>
	public void OnEnemyDefeat(Entity givenEnt, AttackInfo givenInfo)
	{
		Enemy enemy = givenEnt as Enemy;
		if (enemy == null || enemy is Blob || enemy.summoned || enemy.parentSummoner != null)
		{
			return;
		}
		for (int i = 0; i < this.lvlModList.Count; i++)
		{
			this.currentMod = this.lvlModList[i];
			if (this.currentMod != null)
			{
				this.currentMod.modValue = Mathf.Clamp(this.currentMod.modValue + this.levelModInc, -this.levelModStat.CurrentValue, this.levelModStat.CurrentValue);
			}
		}
		this.SetMods(true, false);
	}

	public static Dictionary<string, Outfit> OutfitDict
	{
		get
		{
			if (Outfit.outfitDict == null)
			{
				Outfit.UpdateOutfitDictData();
			}
			return Outfit.outfitDict;
		}
	}

	/// <summary>
	/// The field is assigned before saved data is pulled and the starters are updated. Their reads
	/// of OutfitDict therefore see this dictionary and don't start another rebuild. Add throws if
	/// two OutfitList entries share an ID.
	/// </summary>
	public static void UpdateOutfitDictData()
	{
		Outfit.outfitDict = new Dictionary<string, Outfit>();
		foreach (Outfit current in Outfit.OutfitList)
		{
			Outfit.outfitDict.Add(current.outfitID, current);
		}
		if (GameDataManager.gameData != null)
		{
			GameDataManager.gameData.PullOutfitData();
		}
		Outfit.UpdateStarterOutfits(Application.loadedLevelName);
	}

	/// <summary>
	/// Returns null for unknown or locked IDs.
	/// </summary>
	public static Outfit GetAvailableOutfit(string givenID)
	{
		return (!Outfit.OutfitIsAvailable(givenID)) ? null : Outfit.OutfitDict[givenID];
	}

	public static bool OutfitExists(string givenID)
	{
		return Outfit.OutfitDict.ContainsKey(givenID);
	}

	public static bool OutfitIsAvailable(string givenID)
	{
		return Outfit.OutfitDict.ContainsKey(givenID) && Outfit.OutfitDict[givenID].unlocked;
	}

	/// <summary>
	/// Null players and the caller's own ID are skipped, so a player is never blocked by their own
	/// saved choice. GameDataManager.gameData must already be loaded.
	/// </summary>
	public static bool OutfitIsInUse(string givenID, int givenPlayerID)
	{
		foreach (Player player in GameController.activePlayers)
		{
			if (!(player == null) && player.playerID != givenPlayerID)
			{
				if (GameDataManager.gameData.playerData[player.playerID].outfitName == givenID)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Unknown names are ignored. When pushData is false, the unlock is not written back through
	/// PushOutfitData.
	/// </summary>
	public static void UnlockOutfit(string givenName, bool pushData = true)
	{
		if (!Outfit.OutfitDict.ContainsKey(givenName))
		{
			return;
		}
		Outfit.OutfitDict[givenName].unlocked = true;
		if (pushData)
		{
			GameDataManager.gameData.PushOutfitData();
		}
	}

	public static void SetNormal()
	{
		Outfit.OutfitDict[Outfit.normalID] = Outfit.normalOutfit;
	}

	/// <summary>
	/// Leveling is turned on only when copying the Level outfit. Mods are cloned at their current
	/// values, so the normal outfit's leveling never changes the source's modifiers.
	/// </summary>
	public static void HandleNOutfit(string givenID)
	{
		if (givenID == Outfit.normalID || !Outfit.OutfitIsAvailable(givenID))
		{
			return;
		}
		Outfit.normalOutfit.useLeveling = (givenID == Outfit.lvlStr);
		Outfit.normalOutfit.modList.Clear();
		foreach (OutfitModStat current in Outfit.GetAvailableOutfit(givenID).modList)
		{
			Outfit.normalOutfit.modList.Add(new OutfitModStat(current));
		}
		Outfit.OutfitDict[Outfit.normalID] = Outfit.normalOutfit;
	}

	/// <summary>
	/// Built once. Its instances are the ones the dictionary holds, so an unlock flag set through
	/// either is seen by both.
	/// </summary>
	public static List<Outfit> OutfitList
	{
		get
		{
			if (Outfit.outfitList == null)
			{
				Outfit.outfitList = new List<Outfit>
				{
					Outfit.baseHope,
					Outfit.basePatience,
					new Outfit("Vigor", 20, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, 0.1f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0f, -0.1f, 0f, false)
					}, false, false),
					new Outfit("Grit", 17, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Armor, 0.1f, 0f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.HealAmount, 0f, 0.1f, 0f, false)
					}, false, false),
					new Outfit("Greed", 18, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Platinum, 1f, 0f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Gold, 0f, 0.1f, 0f, false)
					}, false, false),
					new Outfit("Pink", 14, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.HealAmount, 0f, 0.2f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.HealCrit, 0.1f, 0f, 0f, false)
					}, false, false),
					new Outfit("Pace", 3, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0f, 0.15f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Run, 0f, -0.3f, 0f, false)
					}, false, false),
					new Outfit("Tempo", 5, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0f, -0.15f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0f, 0.1f, 0f, false)
					}, false, false),
					new Outfit("Switch", 4, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Evade, 0.1f, 0f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.CritChance, 0.05f, 0f, 0f, false)
					}, false, false),
					new Outfit("Awe", 6, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.CritChance, 0.1f, 0f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.CritDamage, 0.25f, 0f, 0f, false)
					}, false, false),
					new Outfit("Fury", 8, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.ODRate, 0f, 0.2f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.ODDamage, 0f, 0.25f, 0f, false)
					}, false, false),
					new Outfit("Rule", 19, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0f, 0.1f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Armor, 0.1f, 0f, 0f, false)
					}, false, false),
					new Outfit(Outfit.lvlStr, 7, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, -0.5f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0f, -0.5f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.ODRate, 0f, -0.5f, 0f, false)
					}, false, true),
					new Outfit("Venture", 2, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, -0.4f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Damage, 0f, 0.1f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Speed, 0f, 0.1f, 0f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Cooldown, 0f, -0.1f, 0f, false)
					}, false, false),
					new Outfit("Fall", 9, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, 0f, 100f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Fall, 0f, 0f, 0f, true),
						new OutfitModStat(OutfitModStat.OutfitModType.AllowUpgrade, 0f, 0f, 0f, false)
					}, false, false),
					new Outfit("Pride", 15, new List<OutfitModStat>
					{
						new OutfitModStat(OutfitModStat.OutfitModType.Health, 0f, 0f, 1f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.Pride, 0f, 0f, -1f, false),
						new OutfitModStat(OutfitModStat.OutfitModType.AllowUpgrade, 0f, 0f, 0f, false)
					}, false, false)
				};
			}
			return Outfit.outfitList;
		}
	}

	/// <summary>
	/// Tutorial, Epilogue and any PvP scene, or a save where Vigor or Venture is still locked, get
	/// the base starters. Otherwise Hope is enhanced once Pace, Awe and Rule are unlocked, and
	/// Patience once Grit, Switch and Tempo are; if a trio is incomplete, that entry is left as it
	/// stands.
	/// </summary>
	public static void UpdateStarterOutfits(string levelName)
	{
		if (!(levelName != "Tutorial") || !(levelName != "Epilogue") || levelName.Contains("PvP") || !Outfit.OutfitDict["Vigor"].unlocked || !Outfit.OutfitDict["Venture"].unlocked)
		{
			Outfit.OutfitDict["Hope"] = Outfit.baseHope;
			Outfit.OutfitDict["Patience"] = Outfit.basePatience;
		}
		else
		{
			if (Outfit.OutfitDict["Pace"].unlocked && Outfit.OutfitDict["Awe"].unlocked && Outfit.OutfitDict["Rule"].unlocked)
			{
				Outfit.OutfitDict["Hope"] = Outfit.enhancedHope;
			}
			if (Outfit.OutfitDict["Grit"].unlocked && Outfit.OutfitDict["Switch"].unlocked && Outfit.OutfitDict["Tempo"].unlocked)
			{
				Outfit.OutfitDict["Patience"] = Outfit.enhancedPatience;
			}
		}
		// The stored entry's unlock flag is copied onto normalOutfit before normalOutfit takes
		// that slot, so the shared instance keeps the saved state.
		if (Outfit.normalOutfit != null && Outfit.OutfitDict.ContainsKey(Outfit.normalID))
		{
			Outfit.normalOutfit.unlocked = Outfit.OutfitDict[Outfit.normalID].unlocked;
			Outfit.OutfitDict[Outfit.normalID] = Outfit.normalOutfit;
		}
	}
}
