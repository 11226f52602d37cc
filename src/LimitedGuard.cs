/*
 * Defense item that holds five guard charges and removes itself once they run out. On each non-PvP
 * hit with positive damage it sets the player's GuardNextAtk flag. If the two-second stopwatch
 * isn't running, the hit also spends a charge, plays shatter effects and starts StartTimers, which
 * keeps the item bar Active until the stopwatch stops. When no charges remain after that window,
 * the item is taken out of the inventory; otherwise the bar returns to Ready.
 */
using UnityEngine;
using System.Collections;

public class LimitedGuard : OnTakeDamageItem
{
	public static string staticID = "LimitedGuard";

	ChaosQuickStopwatch activeStopwatch;
	int guardCount = 5;

	public LimitedGuard()
	{
		ID = staticID;
		category = Item.Category.Defense;

		destroyOnDrop = true;

		activeStopwatch = new ChaosQuickStopwatch(2);
	}

	protected override string ExtraInfo => guardCount.ToString();

	override public void SetHandlers(bool givenStatus)
	{
		if (!(SetParentAsPlayer()))
		{
			return;
		}
		parentPlayer.health.takeDamageEnterHandlersWithHurtEntity -= OnTakeDamageEnterPlus;

		if (givenStatus)
		{
			parentPlayer.health.takeDamageEnterHandlersWithHurtEntity += OnTakeDamageEnterPlus;
			UpdateItemBar(ItemStatusBar.ItemState.Ready);
		}
		else
		{
			RemoveFromItemBar();

			parentPlayer.newItemNoticeUI.Display
			(
				TextManager.GetItemName(ID),
				IconManager.GetItemIcon(ID),
				null
			);
		}
	}

	private void OnTakeDamageEnterPlus(AttackInfo givenAtkInfo, Entity ge1, Entity ge2)
	{
		// An already-set GuardNextAtk also returns early, so no further charge is spent while the
		// flag is still pending.
		if ((GameController.pvpOn) || (parentPlayer == null) || (parentPlayer.health.GuardNextAtk))
		{
			return;
		}

		if ((givenAtkInfo == null) || (givenAtkInfo.damage <= 0))
		{
			return;
		}


		// This is set before the stopwatch check. Hits inside the two-second window still set the
		// flag, but only the first hit of a window spends a charge.
		parentPlayer.health.GuardNextAtk = true;

		if (activeStopwatch.IsRunning)
		{
			return;
		}

		guardCount--;

		parentPlayer.StartCoroutine(StartTimers());

		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit
		(
			20,
			parentPlayer.transform.position,
			null
		);

		SoundManager.PlayAudioWithDistance
		(
			"Shatter",
			(Vector2)(parentPlayer.transform.position),
			null
		);
	}

	private IEnumerator StartTimers()
	{
		activeStopwatch.IsRunning = true;
		UpdateItemBar(ItemStatusBar.ItemState.Active);

		while (activeStopwatch.IsRunning)
		{
			yield return null;
		}

		if ((parentPlayer != null) &&
			(guardCount <= 0))
		{
			parentPlayer.inventory.RemoveItem(ID, true, true);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Ready);
		}
	}
}
