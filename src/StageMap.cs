/*
 * While held, this item reveals every compass trigger and minimap section. It does so at once when
 * activated in a tier scene, and again after each level generation through the generator's event.
 * Deactivation hides all sections and turns off the triggers it revealed.
 */
using UnityEngine;

public class StageMap : Item
{
	public static string staticID = "StageMap";

	public StageMap() : base()
	{
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate()
	{       
		// Ran outside of tiers
		if (NextLevelLoader.InTierScene())
		{
			ActivateTriggers();
			RevealSections();
		}

		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		DeactivateTriggers();
		HideSections();

		SetEventHandlers(false);
	}

	void SetEventHandlers(bool givenStatus)
	{
		// Both handlers are always removed first, so repeated activation leaves exactly one
		// subscription each.
		LevelGenerator.levelGeneratedEventHandlers -= ActivateTriggers;
		LevelGenerator.levelGeneratedEventHandlers -= RevealSections;

		if (givenStatus)
		{
			LevelGenerator.levelGeneratedEventHandlers += ActivateTriggers;
			LevelGenerator.levelGeneratedEventHandlers += RevealSections;
		}
	}

	void ActivateTriggers()
	{
		foreach (CompassIndicatorTrigger trigger in CompassIndicatorTrigger.Triggers)
		{
			// Only triggers not yet revealed are activated, with true passed to Activate.
			if (!trigger.revealed)
			{
				trigger.Activate(true);
			}
		}
	}

	void DeactivateTriggers()
	{
		foreach (CompassIndicatorTrigger trigger in CompassIndicatorTrigger.Triggers)
		{
			// Only triggers revealed by this item are turned off, so triggers revealed in other
			// ways stay visible.
			if (trigger.revealed && trigger.revealedByStageMap)
			{
				trigger.Deactivate();
			}
		}
	}

	void RevealSections()
	{
		foreach (MinimapSection section in MinimapSection.MinimapSections)
		{
			section.Reveal(false);
		}
	}

	void HideSections()
	{
		foreach (MinimapSection section in MinimapSection.MinimapSections)
		{
			// Every section is hidden, including sections revealed in other ways.
			section.Hide(true);
		}
	}
}
