/*
 * Headgear that, while worn, adds 0.10 to move speed, applies a -0.75 mod to run speedup, and
 * attaches two rainbow particle trails to the wearer. On a player it also plays a confetti burst
 * and two sounds. Activate creates the trails and Deactivate destroys them, and both go through
 * SetModStatus for the stat changes. The headgear prefab is loaded from the bundle once and cached
 * statically.
 */
using System;
using UnityEngine;

public class UnicornMask : HeadgearItem
{
    public static string staticID = "UnicornMask";
    private static GameObject _prefab;
    public NumVarStatMod speedMod;
    public NumVarStatMod delayMod;
    private GameObject rbteBody;
    private GameObject rbteFloor;

    public UnicornMask()
    {
        ID = staticID;
        category = Item.Category.Defense;
        combineOnly = true;
        parentCombineID = "";
        // Reading Prefab here means the first construction triggers the bundle load.
        headgearPrefab = Prefab;
        speedMod = new NumVarStatMod(ID, 0.10f, 10, VarStatModType.Multiplicative);
        delayMod = new NumVarStatMod(ID, -0.75f, 10, VarStatModType.Multiplicative);
    }

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/UnicornMask.prefab");
            }
            return _prefab;
        }
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(speedMod, "+");
        }
    }

    public override void Activate()
    {
        // Without an entity there is nothing to attach to, so nothing is applied.
        if (parentEntity == null)
        {
            return;
        }
        base.Activate();
        SetModStatus(true);
        // Trails are only created when missing, so a repeated Activate reuses existing ones. One
        // hangs on the hurt box and one on the entity root.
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
            // EmissionModule is a struct, but its properties write through to the particle system,
            // so setting rate on this copy still takes effect.
            var emission = rbteBody.GetComponent<ParticleSystem>().emission;
            emission.rate = new ParticleSystem.MinMaxCurve(15.0f);
        }
        if (SetParentAsPlayer())
        {
            parentPlayer.runSpeedupStat.AddMod(delayMod);
            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(75, parentEntity.hurtBoxTransform.position, null, null, null, 0f, null);
            SoundManager.PlayAudio("PopSnap", 1f, false, -1f, -1f);
            SoundManager.PlayAudio("PartyHorn", 1f, false, -1f, -1f);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        SetModStatus(false);
        if (parentPlayer != null)
        {
            parentPlayer.runSpeedupStat.RemoveMod(delayMod);
        }
        // Unity's overloaded null check reports destroyed objects as null, so once destruction
        // completes a later Activate builds new trails.
        if (rbteBody != null)
        {
            UnityEngine.Object.Destroy(rbteBody);
        }
        if (rbteFloor != null)
        {
            UnityEngine.Object.Destroy(rbteFloor);
        }
    }

    public void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
        parentPlayer.runSpeedupStat.Modify(delayMod, givenStatus);
    }

    private GameObject CreateTrail(Transform givenTrans)
    {
        if (givenTrans == null)
        {
            return null;
        }
        // Parenting to the given transform makes the trail follow it; a null transform yields
        // null, which Activate checks before touching emission.
        return UnityEngine.Object.Instantiate<GameObject>(RainbowTrail.RainbowPrefab, givenTrans.position, Quaternion.identity, givenTrans);
    }
}
