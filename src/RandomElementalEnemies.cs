/*
 * While active, turns on random elemental enemies through a static flag on EnemyDecorator and
 * applies a -0.25 multiplicative mod to the holder's five elemental damage and status resistance
 * entries. Activate and Deactivate both go through one routine, which adds or removes the same mod
 * instance.
 */
using UnityEngine;

public class RandomElementalEnemies : Item
{
    public static string staticID = "RandomElementalEnemies";

    private NumVarStatMod resistMod;

    public RandomElementalEnemies()
	{
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
        hubOnly = true;

        // One instance is shared by all ten dictionary entries, so removing it by reference undoes
        // every one of them.
        resistMod = new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative, false);
    }

    public override void Activate()
	{
		SetEventHandlers(true);
	}

    public override void Deactivate() {
		SetEventHandlers(false);
	}

    private void SetEventHandlers(bool givenStatus)
    {
		// Activation always turns the flag on. Deactivation turns it off only when
		// Inventory.BothPlayersHaveItem(ID) returns false.
		if (givenStatus == true)
			EnemyDecorator.useRandomElementalEnemies = true;
		else if (Inventory.BothPlayersHaveItem(ID) == false)
			EnemyDecorator.useRandomElementalEnemies = false;

		// The global flag changes even without a parent. Only the per-entity resistance changes
		// need one.
		if (parentEntity == null)
			return;

		parentEntity.health.elemModDict[ElementType.Fire].Modify(resistMod, givenStatus);
		parentEntity.health.elemModDict[ElementType.Air].Modify(resistMod, givenStatus);
		parentEntity.health.elemModDict[ElementType.Earth].Modify(resistMod, givenStatus);
		parentEntity.health.elemModDict[ElementType.Lightning].Modify(resistMod, givenStatus);
		parentEntity.health.elemModDict[ElementType.Water].Modify(resistMod, givenStatus);
		parentEntity.health.statusResDict[ElementType.Fire].Modify(resistMod, givenStatus);
		parentEntity.health.statusResDict[ElementType.Air].Modify(resistMod, givenStatus);
		parentEntity.health.statusResDict[ElementType.Earth].Modify(resistMod, givenStatus);
		parentEntity.health.statusResDict[ElementType.Lightning].Modify(resistMod, givenStatus);
		parentEntity.health.statusResDict[ElementType.Water].Modify(resistMod, givenStatus);
	}
}
