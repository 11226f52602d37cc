/*
 * Listens to the static Health overdrive event and sets forceOverdriveGain on any health that
 * belongs to a destructible entity. The parent is never checked, so the effect covers every
 * destructible while the item is active.
 */
using UnityEngine;

public class OverdriveFromDestructibles : Item
{
	#region Constructor
	public OverdriveFromDestructibles()
	{
		ID = staticID;
		category = Item.Category.Misc;
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveFromDestructibles";
	#endregion

	#region Control Methods
	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		// Unsubscribing first keeps one subscription across repeated activations.
		Health.handleOverdriveEvent -= OnHandleOverdrive;
		if (givenStatus)
		{
			Health.handleOverdriveEvent += OnHandleOverdrive;
		}
	}

	private void OnHandleOverdrive(Health health, AttackInfo curAtkInfo)
	{
		if (health.destructibleEntity != null)
		{
			health.forceOverdriveGain = true;
		}
	}
	#endregion
}
