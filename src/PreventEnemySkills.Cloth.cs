/*
 * While held, blocks the skills of twelve enemy types, the mage and summoner classes in their
 * plain and elemental variants, through the base class's prevention mod.
 */
using System;

public class ClothEnemyPreventSkills : PreventEnemySkills
{
    public static string staticID = "ClothEnemyPreventSkills";
    
    public ClothEnemyPreventSkills()
    {
        ID = staticID;

        category = Category.Misc;
        // Gives the prevention mod this item's ID in place of the base default.
        preventSkillMod.ID = staticID;

        preventTypes = new Type[]
        {
            typeof(Mage),
            typeof(EarthMage),
            typeof(FlameMage),
            typeof(FrostMage),
            typeof(WindMage),
            typeof(ThunderMage),

            typeof(Summoner),
            typeof(EarthSummoner),
            typeof(FlameSummoner),
            typeof(FrostSummoner),
            typeof(WindSummoner),
            typeof(ThunderSummoner)
        };
    }
}
