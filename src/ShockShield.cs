/*
 * When the holder takes damage and the cooldown stopwatch is idle, fires a lightning burst at the
 * hurt box and starts a cooldown coroutine. The coroutine shows the item icon as disabled until
 * the stopwatch stops, and active afterwards. Activate and Deactivate set itemHeld, which decides
 * whether the icon appears at all.
 */
using UnityEngine;
using System.Collections;

public class ShockShield : OnTakeDamageItem {

	public static string staticID = "ShockShield";
	private bool itemHeld;
	private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(16.0f);

	public ShockShield()
	{
		ID = staticID;
		category = Category.Defense;
		activateOnActual = true;
	}

	public override void Activate ()
	{
		base.Activate();
		itemHeld = true;
		SetItemBarStatus();
	}

	public override void Deactivate ()
	{
		base.Deactivate();
		itemHeld = false;
		SetItemBarStatus();
	}

	public override void OnTakeDamageActual(AttackInfo givenInfo, Entity givenEnt)
	{
		// Hits during the cooldown produce no burst and do not restart the timer.
		if(parentEntity == null || cdStopwatch.IsRunning) { return; }
		LightningBurst.CreateBurst(parentEntity.hurtBoxTransform.position, parentEntity.skillCategory, "ShockShield", 5, 2.75f);
		parentEntity.StartCoroutine(StartCooldownTimer());
	}

	private void SetItemBarStatus()
	{
		if(!itemHeld)
		{
			RemoveFromItemBar();
			return;
		}
		else if(cdStopwatch.IsRunning)
		{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Active);
		}
	}

	private IEnumerator StartCooldownTimer()
	{
		cdStopwatch.IsRunning = true;
		SetItemBarStatus();
		// Waits frame by frame for the stopwatch to clear IsRunning on its own.
		while(cdStopwatch.IsRunning) { yield return null; }
		SetItemBarStatus();
	}
}
