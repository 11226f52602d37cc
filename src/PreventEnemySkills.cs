using UnityEngine;
using System;

public class PreventEnemySkills : Item
{
    protected Type[] preventTypes;

    protected BoolVarStatMod preventSkillMod = new BoolVarStatMod("PreventSkillItem", true,
        10);
    /// <summary>
    /// Kept per item, so while this item is in effect it will not add its
    /// mod again.
    /// </summary>
    BoolVarStat inEffect = new BoolVarStat(false);

    public PreventEnemySkills()
	{
	}

    public override void Activate() {
        SetEventHandlers(true);
    }

    public override void Deactivate() {
        SetEventHandlers(false);
    }

    void SetEventHandlers(bool givenStatus)
    {
        SetModStatus(givenStatus);

        GameController.levelLoadEventHandlers -= OnLevelLoad;
        if (givenStatus)
        {
            // Reapplied on each level load, since enemies of the new level need the prevention
            // too.
            GameController.levelLoadEventHandlers += OnLevelLoad;
        }
    }

    void OnLevelLoad(string a, string b)
    {
        SetModStatus(true);
    }

    void SetModStatus(bool givenStatus)
    {
        // Subclasses must fill preventTypes; without it the item does nothing.
        if (preventTypes == null)
        {
            return;
        }

        if (givenStatus)
        {
            // Skipped when this item's flag is already on, for example when re-run on a level load.
            if (!inEffect.CurrentValue)
            {
                inEffect.AddMod(preventSkillMod);

                for (int i = 0; i < preventTypes.Length; i++)
                {
                    Enemy.PreventSkills(preventTypes[i], preventSkillMod, true);
                }
            }
        }
        else
        {
            inEffect.RemoveMod(preventSkillMod);

            for (int i = 0; i < preventTypes.Length; i++)
            {
                Enemy.PreventSkills(preventTypes[i], preventSkillMod, false);
            }
        }
    }
}
