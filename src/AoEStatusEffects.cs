/*
 * Turns the player's damage-over-time hits into area bursts. While active, a global DoT handler
 * may spawn a zero-damage burst around the hurt entity that spreads the same element's status, at
 * a 50% chance and only while its stopwatch isn't running. Activate and Deactivate both route
 * through SetEventHandlers, which subscribes OnDoTEvent to Health.globalDoTEventHandlers.
 * OnDoTEvent copies the triggering attack into a fresh AttackInfo tagged with this item's ID plus
 * the element, so DoTs from its own bursts are filtered out when they fire.
 */
using UnityEngine;
using System.Collections.Generic;

public class AoEStatusEffects : Item
{
    public static string staticID = "AoEStatusEffects";

    /// <summary>
    /// Compared against Random.value in OnDoTEvent, so roughly half of qualifying DoT events spawn
    /// a burst; ExtraInfo also shows this value.
    /// </summary>
    private static float activationChance = 0.5f;
    private static float burstRadius = 3f;

    /// <summary>
    /// Static, so the first constructor call fills it for all instances.
    /// </summary>
    private static List<string> targetNames;

    /// <summary>
    /// Acts as a cooldown gate: OnDoTEvent returns at once while this stopwatch reports running,
    /// and sets it running whenever a burst is about to be made.
    /// </summary>
    private ChaosQuickStopwatch cdStopwatch;

    private PoisonBomb currentPB;

    public AoEStatusEffects()
    {
        ID = staticID;
        category = Item.Category.Offense;

        cdStopwatch = new ChaosQuickStopwatch(0.25f);

        if (targetNames == null)
            targetNames = new List<string>() { Globals.enemyHBStr };
    }

    protected override string ExtraInfo
    {
        get { return PercentToStr(activationChance, "+"); }
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        // Removing first keeps a repeated Activate from subscribing the handler twice; removing a
        // handler that isn't subscribed does nothing.
        Health.globalDoTEventHandlers -= OnDoTEvent;
        if (givenStatus)
            Health.globalDoTEventHandlers += OnDoTEvent;
    }

    private void OnDoTEvent(AttackInfo givenAtkInfo, ElementType dotElement, Entity attackEntity = null, Entity hurtEntity = null)
    {
        // Skill IDs starting with staticID mark attacks made by this item, e.g.
        // "AoEStatusEffectsFire", so excluding them stops a burst's own burn from triggering
        // another burst.
        if (cdStopwatch.IsRunning || parentPlayer == null || givenAtkInfo.skillCategory != parentPlayer.skillCategory || hurtEntity == null
            || hurtEntity.dotManager == null || givenAtkInfo.skillID.StartsWith(staticID) || givenAtkInfo.isStatusEffect
            || Random.value > activationChance)
        {
            return;
        }

        // This is set before the element switch, so the Water branch's early return for frozen
        // targets still uses up the cooldown.
        cdStopwatch.IsRunning = true;

        AttackInfo newAtkInfo = new AttackInfo();
        newAtkInfo.skillCategory = parentPlayer.skillCategory;
        newAtkInfo.skillID = staticID + dotElement.ToString();
        // Zero damage and no hit stun mean the burst only carries the status chance set below; the
        // original attack's targets, positions and elements are reused.
        newAtkInfo.damage = 0;
        newAtkInfo.showDamageNumber = false;
        newAtkInfo.shakeCamera = false;
        newAtkInfo.canHitStun = false;
        newAtkInfo.targetNames = givenAtkInfo.targetNames;
        newAtkInfo.sameAttackImmunityTime = 0.25f;
        newAtkInfo.entity = parentPlayer;
        newAtkInfo.gameObject = parentPlayer.gameObject;
        newAtkInfo.attackerPosition = givenAtkInfo.attackerPosition;
        newAtkInfo.targetPosition = givenAtkInfo.targetPosition;
        newAtkInfo.elementType = givenAtkInfo.elementType;
        newAtkInfo.subElementType = givenAtkInfo.subElementType;

        // Every burst is centred on the hurt entity's hurt box, not on the attacker.
        Vector2 originPosition = hurtEntity.hurtBoxTransform.position;
        switch (dotElement)
        {
            case ElementType.Fire:
                newAtkInfo.burnChance = 1f;
                newAtkInfo.burnLevel = givenAtkInfo.burnLevel;
                FlameBurst.CreateBurst(originPosition, newAtkInfo, burstRadius, true);
                break;
            case ElementType.Water:
                // Skips re-freezing an entity whose current state name contains "Frozen".
                if (hurtEntity.fsm.currentStateName.Contains("Frozen"))
                    return;

                newAtkInfo.freezeChance = 1f;
                newAtkInfo.freezeDuration = givenAtkInfo.freezeDuration;
                IceBurst.CreateBurst(originPosition, newAtkInfo, burstRadius);
                break;
            case ElementType.Earth:
                newAtkInfo.poisonChance = 1f;
                newAtkInfo.poisonLevel = givenAtkInfo.poisonLevel;
                // The bomb is spawned at the hurt entity. The settings below zero its flight time,
                // offset and delay and give it the same radius as the other bursts.
                currentPB = Globals.ChaosInst<PoisonBomb>(PoisonBomb.Prefab, null, (Vector3)originPosition);
                // The poison bomb takes newAtkInfo, so the poison chance and level set above are
                // used in this branch.
                currentPB.attackBox.SetAttackInfo(newAtkInfo);
                currentPB.targetPosition = originPosition;
                currentPB.randomOffset = 0f;
                currentPB.explosionDelay = 0f;
                currentPB.poisonDuration = 0.5f;
                currentPB.attackRadius = burstRadius;
                currentPB.useCastingCircle = false;
                currentPB.poisonType = PoisonType.Green;
                currentPB.baseFlightTime = 0f;
                break;
            case ElementType.Air:
                newAtkInfo.slowChance = 1f;
                newAtkInfo.slowLevel = givenAtkInfo.slowLevel;
                WindBurst.CreateBurst(originPosition, newAtkInfo, burstRadius);
                break;
            case ElementType.Lightning:
                newAtkInfo.shockChance = 1f;
                newAtkInfo.shockLevel = givenAtkInfo.shockLevel;
                LightningBurst.CreateBurst(originPosition, newAtkInfo, burstRadius);
                break;
        }
    }
}
