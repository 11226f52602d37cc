/*
 * While held, blocks the skills of twelve enemy types, the knight and lancer classes in their
 * plain and elemental variants, through the base class's prevention mod.
 */
using System;

public class PlateEnemyPreventSkills : PreventEnemySkills
{
    public static string staticID = "PlateEnemyPreventSkills";
    
    public PlateEnemyPreventSkills()
    {
        ID = staticID;

        category = Category.Misc;
        // Gives the prevention mod this item's ID in place of the base default.
        preventSkillMod.ID = staticID;

        preventTypes = new Type[]
        {
            typeof(Knight),
            typeof(EarthKnight),
            typeof(FlameKnight),
            typeof(FrostKnight),
            typeof(WindKnight),
            typeof(ThunderKnight),

            typeof(Lancer),
            typeof(EarthLancer),
            typeof(FlameLancer),
            typeof(FrostLancer),
            typeof(WindLancer),
            typeof(ThunderLancer)
        };
    }
}
