/*
 * Adds each heal the holding player receives to overdrive progress, capped at 35 per heal, while
 * overdrive is not already ready. A 50 heal adds 35 and a 10 heal adds 10. Only player holders
 * subscribe.
 */
using UnityEngine;

public class HealOverdriveItem : Item
{
    public static string staticID = "HealOverdriveItem";
    public HealOverdriveItem()
    {
        ID = staticID;
        category = Category.Misc;
    }
    public override void Activate()
    {
        SetModStatus(true);
    }
    public override void Deactivate()
    {
        SetModStatus(false);
    }
    private void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        parentPlayer.health.healEventHandlers -= OnHealEvent;
        if (givenStatus)
        {
            parentPlayer.health.healEventHandlers += OnHealEvent;
        }
    }

    private void OnHealEvent(int givenValue, int overhealAmount = 0)
    {
        if (parentPlayer != null && !parentPlayer.overdriveReady)
        {
            parentPlayer.OverdriveProgress += Mathf.Min(35, givenValue);
        }
    }
}
