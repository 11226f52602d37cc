/*
 * Pre-shield damage item: if the player has at least 35 overdrive progress and is neither guarding
 * the next attack nor invulnerable, it spends 35 progress and adds the incoming attack's damage to
 * the current shield.
 */
using UnityEngine;

public class OverdriveDefense : OnTakeDamageItem
{
	#region Constructor
	public OverdriveDefense() : base()
	{
		ID = staticID;
		category = Item.Category.Defense;
		activateOnPreShield = true;
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveDefense";

	private static int odLoseVal = 35;
	#endregion

	#region Control Methods
	public override void Activate()
	{
		// Handlers bind only under a player parent, since OnPreShieldEvent reads parentPlayer.
		if (SetParentAsPlayer())
		{
			base.Activate();
		}
	}

	public override void OnPreShieldEvent(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		if (givenAtkInfo == null || parentPlayer == null || parentPlayer.OverdriveProgress < odLoseVal ||
			parentPlayer.health.GuardNextAtk || parentPlayer.health.invulnerable)
		{
			return;
		}

		parentPlayer.OverdriveProgress -= odLoseVal;
		parentPlayer.health.CurrentShieldValue += givenAtkInfo.damage;
	}
	#endregion
}
