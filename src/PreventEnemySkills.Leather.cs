/*
 * While held, blocks the skills of twelve enemy types, the archer and rogue classes in their plain
 * and elemental variants, through the base class's prevention mod.
 */
using System;

public class LeatherEnemyPreventSkills : PreventEnemySkills
{
    public static string staticID = "LeatherEnemyPreventSkills";
    
    public LeatherEnemyPreventSkills()
    {
        ID = staticID;

        category = Category.Misc;
        // Gives the prevention mod this item's ID in place of the base default.
        preventSkillMod.ID = staticID;

        preventTypes = new Type[]
        {
            typeof(Archer),
            typeof(EarthArcher),
            typeof(FlameArcher),
            typeof(FrostArcher),
            typeof(WindArcher),
            typeof(ThunderArcher),

            typeof(Rogue),
            typeof(EarthRogue),
            typeof(FlameRogue),
            typeof(FrostRogue),
            typeof(WindRogue),
            typeof(ThunderRogue)
        };
    }
}
