/*
 * Headgear item whose armor grows with the player's gold balance, capped at 0.2. Gold deposits and
 * withdrawals call OnGoldChange. OnGoldChange starts a coroutine on the owner that waits for a
 * one-second stopwatch and then recomputes the mod from the current balance, so a burst of wallet
 * events collapses into one update. curStatus records whether that delayed update should apply or
 * remove the mod.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

public class ArmorUpWithGold : HeadgearItem
{
	public ArmorUpWithGold()
	{
		ID = staticID;
		category = Category.Defense;
		parentGroupID = GoldGroupItem.staticID;
		headgearPrefab = Prefab;
		armorMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}

	/// <summary>
	/// Loads the gilded helm prefab from the bundle on first access and caches it in a static
	/// shared by all instances.
	/// </summary>
	public static GameObject Prefab
	{
		get
		{
			if(_prefab == null){_prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/GildedHelm.prefab");}
			return _prefab;
		}
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+");}}

	public static string staticID = "ArmorUpWithGold";
	private static float armorPerGold = 0.0004f;
	private static float armorMax = 0.2f;

	private static GameObject _prefab;

	private bool curStatus;
	private ChaosQuickStopwatch waitStopwatch = new ChaosQuickStopwatch(1f);
	private NumVarStatMod armorMod;

	public override void Activate()
	{
		// The whole item is skipped when the gold group item exists.
		if(GroupItemCreated(GoldGroupItem.staticID)){return;}
		base.Activate();
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		OnGoldChange();
		Player.goldWallet.depositEventHandlers -= OnGoldChange;
		Player.goldWallet.withdrawEventHandlers -= OnGoldChange;
		if(givenStatus)
		{
			Player.goldWallet.depositEventHandlers += OnGoldChange;
			Player.goldWallet.withdrawEventHandlers += OnGoldChange;
		}
		else
		{
			parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		}
		curStatus = givenStatus;
	}

	private void OnGoldChange(int givenValue = 0)
	{
		// While the stopwatch runs, an update is already queued and will read the latest balance,
		// so further events are dropped. A missing or inactive owner cannot host the coroutine.
		if(waitStopwatch.IsRunning || parentEntity == null || parentEntity.gameObject == null || !parentEntity.gameObject.activeSelf){return;}
		parentEntity.StartCoroutine(QueueUpdateArmor());
	}

	private IEnumerator QueueUpdateArmor()
	{
		if(waitStopwatch.IsRunning){yield break;}
		waitStopwatch.IsRunning = true;
		while(waitStopwatch.IsRunning){yield return null;}
		// At 250 gold the value is 250 * 0.0004 = 0.1; from 500 gold on it stays at the 0.2 cap.
		armorMod.modValue = Mathf.Min(armorMax, Player.goldWallet.balance * armorPerGold);
		if(parentEntity != null && parentEntity.health != null){parentEntity.health.armorStat.Modify(armorMod, curStatus);}
	}
}
