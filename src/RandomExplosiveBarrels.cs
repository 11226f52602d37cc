/*
 * While active, adds explosive barrels to every tile set's decorations, sets a static flag that
 * makes barrels ignore players, and scales each active player's hit stun by a 0.75 multiplicative
 * mod. Activate and Deactivate both call SetModStatus, which adds or removes these same instances.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Chaos;

public class RandomExplosiveBarrels : Item
{
    public static string staticID = "RandomExplosiveBarrels";

    private ExplosiveBarrelDeco explosiveBarrelDeco;
    private BoolVarStatMod ignorePlayerMod;
    private NumVarStatMod stunMod;

    public RandomExplosiveBarrels()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
        hubOnly = true;

        // A single decoration instance is shared by every tile set, so Remove finds it by
        // reference in each list.
        explosiveBarrelDeco = new ExplosiveBarrelDeco();
        // The static barrel stat is changed for all barrels, not only this holder's.
        ignorePlayerMod = new BoolVarStatMod(ID, true, 10);
        stunMod = new NumVarStatMod(ID, 0.75f, 10, VarStatModType.Multiplicative, false);
    }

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
        ExplosiveBarrel.ignorePlayerStat.Modify(ignorePlayerMod, givenStatus);

        // Add to each tile
        Decorator[] decoratorArr = Decorator.TileSetDecorators.Values.ToArray();

        if (givenStatus == true)
        {
            for (int i = 0; i < decoratorArr.Length; i++)
                decoratorArr[i].globalDecorations0.Add(explosiveBarrelDeco);
        }
        else
        {
            for (int i = 0; i < decoratorArr.Length; i++)
                decoratorArr[i].globalDecorations0.Remove(explosiveBarrelDeco);
        }

        // Stun modifier
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null)
                player.health.hitStunModifierStat.Modify(stunMod, givenStatus);
        }
    }
}
