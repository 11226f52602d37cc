/*
 * If the holder already has the horse mask, this item combines with it into a UnicornMask and
 * removes both. Otherwise it attaches two rainbow particle trails, one on the hurt box and one on
 * the entity's own transform. For a player, it also adds a -0.3 multiplicative mod to
 * runSpeedupStat and plays confetti and two sounds. Deactivate removes the mod and destroys both
 * trails.
 */
using UnityEngine;

public class RainbowTrail : Item
{
    public static string staticID = "RainbowTrail";

    static GameObject rainbowPrefab;
    public static GameObject RainbowPrefab
    {
        get
        {
            return rainbowPrefab ?? (rainbowPrefab =
                ChaosBundle.Get("Assets/Prefabs/PlayerSkills/RainbowTrailEmitter.prefab"));
        }
    }

    GameObject rbteBody;
    GameObject rbteFloor;

    NumVarStatMod delayMod;

    public RainbowTrail()
	{
        ID = staticID;
        category = Category.Misc;

        parentCombineID = UnicornMask.staticID;
        delayMod = new NumVarStatMod(ID, -0.3f, 10, VarStatModType.Multiplicative);
	}

    public override void Activate()
    {
        if (parentEntity == null)
        {
            return;
        }

        // The swap adds the UnicornMask and removes this item, then skips all trail setup.
        if (parentEntity.inventory.ContainsItem(HorseMaskItem.staticID))
        {
            parentEntity.inventory.AddItem(UnicornMask.staticID);
            parentEntity.inventory.RemoveItem(HorseMaskItem.staticID);
            parentEntity.inventory.RemoveItem(staticID);
            return;
        }

        // Unity treats destroyed objects as null, so trails destroyed by Deactivate are recreated
        // on the next activation.
        if (rbteBody == null)
        {
            rbteBody = CreateTrail(parentEntity.hurtBoxTransform);
        }

        if (rbteFloor == null)
        {
            rbteFloor = CreateTrail(parentEntity.transform);
        }

        if (rbteBody != null)
        {
            // Only the body trail's emission rate is set to 15; the floor trail keeps the prefab's
            // rate.
            ParticleSystem.EmissionModule pem = rbteBody.GetComponent<ParticleSystem>().emission;
            pem.rate = 15f;
        }

        if(SetParentAsPlayer()) {
            parentPlayer.runSpeedupStat.AddMod(delayMod);

            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(75, parentEntity.hurtBoxTransform.position);

            SoundManager.PlayAudio("PopSnap");
            SoundManager.PlayAudio("PartyHorn");
        }
    }

    public override void Deactivate()
    {
        if (parentPlayer != null)
        {
            // parentPlayer is set only by SetParentAsPlayer in Activate, so the mod is removed
            // only for a player holder.
            parentPlayer.runSpeedupStat.RemoveMod(delayMod);
        }

        if (rbteBody != null)
        {
            GameObject.Destroy(rbteBody);
        }

        if (rbteFloor != null)
        {
            GameObject.Destroy(rbteFloor);
        }
    }

    GameObject CreateTrail(Transform givenTrans)
    {
        // Returns null for a missing transform; otherwise it instantiates the trail at that
        // transform and parents it there, so the trail moves with it.
        return (givenTrans == null ? null : GameObject.Instantiate(RainbowPrefab,
            givenTrans.position, Quaternion.identity, givenTrans));
    }
}
