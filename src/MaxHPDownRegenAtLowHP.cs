/*
 * Cursed defense item that lowers max health with a -0.4 multiplicative modifier. While the owner
 * is alive and at or below the health-blink threshold, it regenerates 2 health per second through
 * the Regen coroutine. If MaxHealthUpOnTakeDamage is held on activation, both items are replaced
 * by the MaxHealthUpRegen combination. The item bar shows Disabled normally and Active during
 * regeneration.
 */
using System.Collections;
using UnityEngine;

public class MaxHPDownRegenAtLowHP : ModWithHP
{
	public static string staticID = "MaxHPDownRegenAtLowHP";

	static int regenPerTick = 2;
	ChaosQuickStopwatch regenStopwatch = new ChaosQuickStopwatch(1);

	public MaxHPDownRegenAtLowHP()
	{
		ID = staticID;
		category = Item.Category.Defense;

		parentCombineID = MaxHealthUpRegen.staticID;

		isCursed = true;

		comparisonType = IntComparisonType.LessThanEquals;
		HPThreshold = PlayerStatusBar.healthBlinkThreshold;

		statMod = new NumVarStatMod(ID, -0.4f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo => PercentToStr(statMod, "-");

	public override void Activate()
	{
		if (parentEntity.inventory.ContainsItem(MaxHealthUpOnTakeDamage.staticID))
		{
			parentEntity.inventory.AddItem(parentCombineID, false, true);
			parentEntity.inventory.RemoveItem(MaxHealthUpOnTakeDamage.staticID, true, false);
			parentEntity.inventory.RemoveItem(staticID, true, false);
		}
		else
		{
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
			base.Activate();
			SetModStatus(true);
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		SetModStatus(false);
		RemoveFromItemBar();
	}

	private void SetModStatus(bool givenStatus)
	{
		if (parentPlayer != null)
		{
			parentPlayer.health.healthStat.Modify(statMod, givenStatus);
		}
	}

	/// <summary>
	/// Zero health is excluded, so a dead owner never triggers regeneration.
	/// </summary>
	public override bool CheckHPThreshold() => (parentPlayer != null) &&
		(parentPlayer.health.CurrentHealthValue > 0) &&
		(parentPlayer.health.HealthPercentage <= PlayerStatusBar.healthBlinkThreshold);

	public override void ActivatePowerup()
	{
		// Regen exits at once if activated is already set, so a repeated call while regenerating
		// starts no second loop.
		parentPlayer.StartCoroutine(Regen());
		base.ActivatePowerup();

		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup()
	{
		base.DeactivatePowerup();

		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private IEnumerator Regen()
	{
		if (activated)
		{
			yield break;
		}

		regenStopwatch.IsRunning = true;
		activated = true;

		while (activated)
		{
			// A dead or missing owner ends regeneration and returns the bar to Disabled.
			if ((parentPlayer == null) || (parentPlayer.health == null) ||
				(parentPlayer.health.healthStat.CurrentValue <= 0) || (parentPlayer.IsDead))
			{
				DeactivatePowerup();
				yield break;
			}

			// The one-second stopwatch is restarted after each heal. The first heal comes one
			// second after the start, which gives 2 health per second.
			if (!regenStopwatch.IsRunning)
			{
				regenStopwatch.IsRunning = true;

				parentPlayer.health.RestoreHealth(regenPerTick, true, true, false, true);
			}

			yield return null;
		}

		activated = false;
	}
}
