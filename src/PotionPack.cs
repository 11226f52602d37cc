/*
 * A defense resurrect item that puts headgear on its holder when activated and resurrects at a
 * health value of 0.05 through the base class. On deactivation, it hides the headgear and drops
 * health pickups. It drops 5 pickups, or 3 once its resurrection has been used.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class PotionPack : ResurrectItem
{
    public static string staticID = "PotionPack";

    static GameObject headgearPrefab;

    public Headgear curHeadgear;

    bool resurrectUsed;

    int spawnCount = 5;

    public PotionPack()
    {
        ID = staticID;
        category = Category.Defense;
        destroyOnDrop = true;
        resHealthValue = 0.05f;
        priority = 5;

        if (headgearPrefab == null)
        {
            headgearPrefab = ChaosBundle.Get("Assets/Prefabs/Headgear/Corsair.prefab");
        }
    }

    public override void Activate()
    {
        if (parentEntity == null)
        {
            return;
        }

        // The headgear is parented to the head position if the entity has one, and to the entity's
        // own transform otherwise.
        curHeadgear = Globals.ChaosInst<Headgear>(headgearPrefab,
            parentEntity.headPosition == null ? parentEntity.transform : parentEntity.headPosition.transform);
        curHeadgear.Initialize(parentEntity, ID);

        resurrectUsed = false;
    }

    public override void Deactivate()
    {
        curHeadgear.Hide(true, false);

        if (resurrectUsed)
        {
            // spawnCount is never restored, so after one resurrection this instance keeps dropping
            // 3.
            spawnCount = 3;
        }

        // Health drops only while the holder is still an active player in a game scene.
        if (parentEntity != null && Globals.InGameScene() &&
            GameController.activePlayers.Contains(parentEntity))
        {
            LootManager.DropHealth(parentEntity.transform.position, spawnCount);
        }
    }

    public override void ResurrectPlayer()
    {
        resurrectUsed = true;
        // Sets the flag before calling the base, so Deactivate sees that the resurrection was
        // used.
        base.ResurrectPlayer();
    }
}
