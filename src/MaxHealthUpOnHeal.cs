/*
 * Defense item that raises max health by 3 each time the owner receives positive healing, up to a
 * total of 75. The bonus is stored in a static dictionary keyed by player ID, so it persists if
 * the item is dropped and picked up again within a run. The dictionary is cleared when the run
 * resets.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaxHealthUpOnHeal : Item
{
	public static string staticID = "MaxHealthUpOnHeal";

	static Dictionary<int, float> idHealthDict = new Dictionary<int, float>();

	int maxIncrease = 75;
	int healthIncrease = 3;

	int parentID = -1;

	NumVarStatMod healthMod;

	public MaxHealthUpOnHeal()
	{
		ID = staticID;
		category = Item.Category.Defense;

		healthMod = new NumVarStatMod(ID);

		// Every instance runs this constructor, and remove-then-add keeps the static handler
		// registered only once.
		RunData.runResetEventHandlers -= OnRunReset;
		RunData.runResetEventHandlers += OnRunReset;
	}

	private static void OnRunReset() => idHealthDict.Clear();

	private float HealthModValue
	{
		get
		{
			return idHealthDict.ContainsKey(parentID) ? idHealthDict[parentID] : 0;
		}

		set
		{
			// The dictionary entry and the modifier value are always written together.
			idHealthDict[parentID] = value;
			healthMod.modValue = value;
		}
	}

	protected override string ExtraInfo => "+ " + (int)HealthModValue;

	public override void Activate() => SetEventHandlers(true);

	public override void Deactivate() => SetEventHandlers(false);

	private void SetEventHandlers(bool givenStatus)
	{
		if (!(SetParentAsPlayer()))
		{
			return;
		}

		parentID = parentPlayer.playerID;

		ApplyHealthMod(givenStatus);

		parentPlayer.health.healEnterEventHandlers -= OnHealEvent;

		if (givenStatus)
		{
			parentPlayer.health.healEnterEventHandlers += OnHealEvent;
		}
	}

	private void ApplyHealthMod(bool givenStatus, int givenValue = 0)
	{
		if (givenStatus)
		{
			// For example, at 73 a heal adds 3, and min(76, 75) gives 75.
			HealthModValue = Mathf.Min(HealthModValue + givenValue, maxIncrease);
		}

		// On deactivation the stored value is kept and only the modifier is withdrawn.
		parentPlayer.health.healthStat.Modify(healthMod, givenStatus);
	}

	private void OnHealEvent(ref int givenValue)
	{
		if ((parentPlayer != null) && (givenValue > 0))
		{
			ApplyHealthMod(true, healthIncrease);
		}
	}
}
