/*
 * A defense item that spawns a projectile-negating shield on the player when activated and
 * destroys it when deactivated.
 */
using UnityEngine;

public class ProjectileNegateShieldItem : Item
{
    public static string staticID = "ProjectileNegateShield";

    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab from the bundle on first access, then returns the cached static
            // copy.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ProjectileNegateShield.prefab"));
        }
    }

    ProjectileNegateShield curShield;

    public ProjectileNegateShieldItem()
	{
        ID = staticID;
        category = Category.Defense;
	}

    public override void Activate()
    {
        if (!SetParentAsPlayer())
        {
            return;
        }

        // The shield is placed at the hurt box position and parented to the player object, so it
        // follows the player.
        curShield = Globals.ChaosInst<ProjectileNegateShield>(ProjectileNegateShield.Prefab,
            parentPlayer.playerObjTrans, parentPlayer.hurtBoxTransform.position);
        curShield.Initialize(parentSkillCategory, parentEntity.hurtBoxTransform);
    }

    public override void Deactivate()
    {
        // If activation returned early for a non-player parent, there is no shield to destroy.
        if (curShield != null)
        {
            curShield.Destroy();
        }
    }
}
