/*
 * Gives the parent entity a reflect shield and hides or shows it along with its owner. Activate
 * spawns the shield under the entity and sets it up with one available reflect, a reflect chance
 * of 1, no duration and a 30 second refresh timer. It also subscribes to the player hide and show
 * events. Deactivate unsubscribes and destroys the shield. The two handlers switch the shield off
 * or on only when the event's player is this item's parent player.
 */
using System;
using UnityEngine;

public class ReflectProjectileShield : Item
{
    private ReflectShield reflectShield;

    public static string staticID = "ReflectProjectileShield";

    public ReflectProjectileShield()
    {
        ID = staticID;
        category = Item.Category.Defense;
    }

    public override void Activate()
    {
        // With no parent there is nothing to attach the shield to, so activation creates nothing
        // and subscribes nothing.
        if (parentEntity == null) { return; }

        SetEventHandlers(true);
        reflectShield = Globals.ChaosInst<ReflectShield>(ReflectShield.Prefab, parentEntity.transform, parentEntity.transform.position);
        reflectShield.parentEntity = parentEntity;
        reflectShield.parentObject = parentEntity.gameObject;
        reflectShield.followTrans = parentEntity.hurtBoxTransform;
        reflectShield.skillCategory = parentSkillCategory;
        reflectShield.reflectScript.reflectChance = 1f;
        reflectShield.shieldScale = 1f;
        reflectShield.useReflectCount = true;
        reflectShield.availableReflectCount = 1;
        reflectShield.useDuration = false;
        reflectShield.useRefreshTimer = true;
        reflectShield.refreshTime = 30f;
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
        // The check lets Deactivate run safely after an Activate that returned early without
        // creating a shield.
        if (reflectShield != null && reflectShield.gameObject != null)
        {
            UnityEngine.Object.Destroy(reflectShield.gameObject);
        }
    }

    private void SetEventHandlers(bool givenStatus)
    {
        SetParentAsPlayer();
        // Removing both handlers before re-adding them keeps a repeated activation from
        // subscribing twice.
        Player.playerHideEventHandlers -= HideEventHandler;
        Player.playerShowEventHandlers -= ShowEventHandler;
        if (givenStatus == true)
        {
            Player.playerHideEventHandlers += HideEventHandler;
            Player.playerShowEventHandlers += ShowEventHandler;
        }
    }

    private void HideEventHandler(Player givenPlayer)
    {
        if (givenPlayer == parentPlayer) { reflectShield.SetActiveStatus(false); }
    }

    private void ShowEventHandler(Player givenPlayer)
    {
        if (givenPlayer == parentPlayer) { reflectShield.SetActiveStatus(true); }
    }
}
