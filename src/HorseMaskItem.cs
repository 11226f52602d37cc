/*
 * Headgear item that multiplies the player's move speed by +0.08 and runSpeedupStat by -0.6. If
 * the holder already carries RainbowTrail, the two items are replaced by the combined UnicornMask.
 * The headgear prefab is loaded once from the asset bundle and cached in a static field.
 */
using UnityEngine;

public class HorseMaskItem : HeadgearItem
{
    public static string staticID = "HorseMaskItem";
    static GameObject _prefab;
    public NumVarStatMod speedMod;
    public NumVarStatMod delayMod;

    public HorseMaskItem()
    {
        ID = staticID;
        category = Category.Defense;
        parentCombineID = UnicornMask.staticID;
        // Reads the static Prefab getter, so the first mask constructed triggers the bundle load.
        headgearPrefab = Prefab;
        speedMod = new NumVarStatMod(ID, 0.08f, VarStatModType.Multiplicative);
        delayMod = new NumVarStatMod(ID, -0.6f, VarStatModType.Multiplicative);
    }

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/HorseMask.prefab");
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
        if (parentEntity == null)
        {
            return;
        }
        base.Activate();
        // When combining, UnicornMask is added before both parts are removed. This item's own
        // speed mods are not applied on this path.
        if (parentEntity.inventory.ContainsItem(RainbowTrail.staticID))
        {
            // combined into another item
            parentEntity.inventory.AddItem(UnicornMask.staticID);
            parentEntity.inventory.RemoveItem(RainbowTrail.staticID, false);
            parentEntity.inventory.RemoveItem(HorseMaskItem.staticID, false);
        }
        else
        {
            SetModStatus(true);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // Both mods are toggled with the same flag, so activation and deactivation stay symmetric.
        parentPlayer.movement.moveSpeedStat.Modify(speedMod, givenStatus);
        parentPlayer.runSpeedupStat.Modify(delayMod, givenStatus);
    }
}
