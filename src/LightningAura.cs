/*
 * Offense item that spawns a lightning storm on the owning player. The storm is set to strike with
 * a 0.1 chance after a 0.2 delay and is told not to target the player's summons. Deactivate
 * destroys it. The item belongs to the aura group and spawns nothing when the group item has been
 * created.
 */
using UnityEngine;

public class LightningAura : Item
{
	private LightningStorm currentLS;

	public static new string staticID = "LightningAura";

	public LightningAura()
	{
		ID = staticID;
		category = Item.Category.Offense;
		parentGroupID = AuraGroupItem.staticID;
	}

	public override void Activate()
	{
		if (GroupItemCreated(AuraGroupItem.staticID))
		{
			return;
		}

		if (!(SetParentAsPlayer()))
		{
			return;
		}

		currentLS = Globals.ChaosInst<LightningStorm>(LightningStorm.Prefab, parentPlayer.transform, parentPlayer.transform.position);
		currentLS.parentEntity = parentPlayer;
		currentLS.parentHealth = parentPlayer.health;
		currentLS.doNotTargetList = parentPlayer.playerSummonsList;
		currentLS.skillCategory = parentSkillCategory;
		currentLS.skillID = ID;

		currentLS.skillLevel = 1;
		currentLS.strikeChance = 0.1f;
		currentLS.strikeDelay = 0.2f;
	}

	public override void Deactivate()
	{
		if (currentLS != null && currentLS.gameObject != null)
		{
			Object.Destroy(currentLS.gameObject);
		}
	}
}
