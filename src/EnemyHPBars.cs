/*
 * An item that adds a damage mod of 0.05 to the holder's skills and switches on the shared enemy
 * health-bar activator. Activate and Deactivate both run SetStatus. SetStatus builds a static pool
 * of 25 HealthBars once, applies or removes the damage mod, and toggles the activator. On removal
 * it returns early, leaving the bars and activator on, if any other active player still holds the
 * item. Otherwise it fetches 25 pool items, hides each canvas, and then switches the activator
 * off.
 */
using UnityEngine;

public class EnemyHPBars : Item
{
    public EnemyHPBars()
    {
        ID = staticID;
        category = Item.Category.Offense;
        damageMod = new NumVarStatMod(ID, 0.05f);
    }
    HealthBar tempHPBar;
    static bool poolCreated;
    /// <summary>
    /// This is both the pool size and the loop count used to hide every bar.
    /// </summary>
    static int maxHPBarCount = 25;
    public static string staticID = "EnemyHPBars";
    static EnemyHPBarActivator enemyHPBarActivator;
    static EnemyHPBarActivator EHPBActivator
    {
        get
        {
            // ReferenceEquals bypasses Unity's overloaded null check, so the activator is
            // instantiated at most once per static lifetime.
            if (object.ReferenceEquals(enemyHPBarActivator, null))
                enemyHPBarActivator = Globals.ChaosInst<EnemyHPBarActivator>(EnemyHPBarActivator.Prefab);
            return enemyHPBarActivator;
        }
    }
    bool itemHeld;
    NumVarStatMod damageMod;

    protected override string ExtraInfo
    {
        get { return PercentToStr(damageMod, "+"); }
    }

    public override void Activate()
    {
        SetStatus(true);
    }

    public override void Deactivate()
    {
        SetStatus(false);
    }

    void SetStatus(bool givenStatus = true)
    {
        if (!SetParentAsPlayer())
            return;

        itemHeld = givenStatus;
        CreateHPBarPool();
        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage",
            IgnoreStatusConditional, givenStatus);

        if (!givenStatus)
        {
            foreach (Player player in GameController.activePlayers)
            {
                // Another holder keeps the bars and the activator running, so the shared state is
                // left untouched.
                if (player != null && player != parentPlayer && player.inventory.ContainsItem(staticID))
                    return;
            }

            if (poolCreated)
            {
                for (int i = 0; i < maxHPBarCount; i++)
                {
                    tempHPBar = PoolManager.GetPoolItem<HealthBar>();
                    tempHPBar.canvas.enabled = false;
                }
            }
        }
        ToggleEnemyHPBars(givenStatus);
    }

    public static void ToggleEnemyHPBars(bool enable = true)
    {
        EHPBActivator.Toggle(enable);
        // This sets the flag that gates the activator's Update re-enable after each scene load.
        EHPBActivator.enabled = enable;
    }

    void CreateHPBarPool()
    {
        if (!poolCreated)
        {
            poolCreated = true;

            PoolManager.CreatePool<HealthBar>("Assets/Prefabs/UI/HealthBar.prefab", maxHPBarCount);
            for (int i = 0; i < maxHPBarCount; i++)
            {
                tempHPBar = PoolManager.GetPoolItem<HealthBar>();
                // Bars stay in the pool when their enemy is gone instead of being destroyed.
                tempHPBar.destroyOnNullParent = false;
                tempHPBar.canvas.enabled = false;
            }
        }
    }
}
