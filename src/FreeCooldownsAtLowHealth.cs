using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rewards taking damage at low health by resetting cooldowns and making skills nearly free for a
/// short time. When a damage-driven health change leaves the owner at or below the blink threshold
/// and the per-player cooldown is ready, all cooldowns reset and StartTimer runs. StartTimer stores
/// a 10 s stopwatch for the player, then sets cdMod to -0.99 for the 5 s duration. Afterwards it
/// returns cdMod to 0 and waits for the cooldown before restoring the item bar. OnTakeDamage and
/// OnHealthChange share the damageTakenOnFrame flag, so only damage-driven drops trigger.
/// </summary>
public class FreeCooldownsAtLowHealth : Item {
    public static string staticID = "FreeCooldownsAtLowHealth";

    /// <summary>
    /// The dictionary is static and keyed by playerID, so a player's cooldown stopwatch is shared
    /// by every instance of this item.
    /// </summary>
    private static Dictionary<int, int> idCDDict = new Dictionary<int, int>();
    private static float cdTime = 10.0f;
    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(5.0f);
    
    private int parentID = -1;
    private bool damageTakenOnFrame;
    private float healthThreshold;
    private NumVarStatMod cdMod;
    
    public FreeCooldownsAtLowHealth() {
        ID = FreeCooldownsAtLowHealth.staticID;
        category = Category.Misc;
        healthThreshold = PlayerStatusBar.healthBlinkThreshold;
        // The mod starts at 0 and stays attached while active. StartTimer changes its modValue in
        // place instead of adding or removing it.
        cdMod = new NumVarStatMod(ID, 0.0f, 10, VarStatModType.Multiplicative, false);
    }

    // Properties -------------------------------------------------------------

    private bool CDReady {
        // False when the player has no entry yet; otherwise the answer comes from checking the
        // stored stopwatch.
        get { return(idCDDict.ContainsKey(parentID) && ChaosStopwatch.Check(idCDDict[parentID])); }
    }

    // methods ----------------------------------------------------------------

    public override void Activate() { SetModStatus(true); }
    public override void Deactivate() { SetModStatus(false); }

    private void SetModStatus(bool givenStatus) {
        if(SetParentAsPlayer() == false) { return; }

        parentID = parentPlayer.playerID;
        // The dictionary is seeded only when the key is missing, so a cooldown already running for
        // this player survives reactivation.
        if(idCDDict.ContainsKey(parentID) == false) { idCDDict[parentID] = -1; }

        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, 
                                      givenStatus);                

        SetItemBarStatus();

        // Both handlers are removed first, so repeated activation never stacks them.
        parentPlayer.health.takeDamageEventHandlers -= OnTakeDamage;
        parentPlayer.health.healthStat.statChangedEventHandlers -= OnHealthChange;
        if (givenStatus == true) {
            parentPlayer.health.takeDamageEventHandlers += OnTakeDamage;
            parentPlayer.health.healthStat.statChangedEventHandlers += OnHealthChange;
        }
        else { RemoveFromItemBar(); }
    }

    private void SetItemBarStatus() {
        // Ready shows only when the cooldown is ready and health is already low enough to trigger;
        // every other case shows Disabled.
        if (CDReady == true && parentPlayer != null && 
            parentPlayer.health.HealthPercentage <= healthThreshold) {

            UpdateItemBar(ItemStatusBar.ItemState.Ready);
        }
        else {
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        }
    }

    private void OnTakeDamage(AttackInfo givenInfo, Entity givenEnt = null) {
        damageTakenOnFrame = true;
    }

    private void OnHealthChange() {
        // Health changes without a preceding take-damage event, such as heals, are ignored. The
        // flag is cleared on the first change after it.
        if (damageTakenOnFrame == false) { return; }
        damageTakenOnFrame = false;

        // avoid activating and resetting when above the low health threshold
        if (CDReady == false || parentPlayer == null || 
            parentPlayer.health.HealthPercentage > healthThreshold) { return; }

        parentPlayer.ResetPlayerCooldowns(true);
        parentPlayer.overdriveEffects.Burst(40, false, true, true);

        parentPlayer.StartCoroutine(StartTimer());
    }

    private IEnumerator StartTimer() {
        // Example: a trigger at t=0 gives near-free cooldowns until about 5 s and blocks another
        // trigger until 10 s.
        idCDDict[parentID] = ChaosStopwatch.Begin(cdTime);
        durationStopwatch.IsRunning = true;
        UpdateItemBar(ItemStatusBar.ItemState.Active);

        cdMod.modValue = -0.99f;

        while (durationStopwatch.IsRunning == true) { yield return(null); }
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        cdMod.modValue = 0.0f;

        // This waits out the remaining 10 s cooldown before the bar can show Ready again.
        while (CDReady == false) { yield return(null); }
        SetItemBarStatus();
    }
}
