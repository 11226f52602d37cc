using System;
using System.Collections;

/// <summary>
/// On a kill, has a 20% chance of boosting every charge-based dash skill of the parent player for 6
/// s, unless a boost is already running. The coroutine plays effects, starts the stopwatch and
/// applies an override of 99 max charges to those skills, resetting their cooldowns. When the
/// stopwatch stops, it removes the override and starts each skill's cooldown timer.
/// SetItemBarStatus reflects held, active and idle states at each step.
/// </summary>
public class FreeDashChargesOnKillChance : ModWithKills {
    public static string staticID = "FreeDashChargesOnKillChance";
    
    private NumVarStatMod chargeMod;
    private const float activationChance = 0.2f;
    /// <summary>
    /// This is set through SetExtraMods; when false, the item is removed from the item bar.
    /// </summary>
    private bool itemHeld;
    private int chargeIncrease = 99;
    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(6.0f);

    public FreeDashChargesOnKillChance() {
        ID = FreeDashChargesOnKillChance.staticID;
        category = Category.Misc;
        chargeMod = new NumVarStatMod(ID, chargeIncrease, 10, VarStatModType.Override, false);
    }

    protected override string ExtraInfo { get { return(PercentToStr(activationChance, String.Empty)); } }

    public override void SetExtraMods(bool givenStatus) {
        itemHeld = givenStatus;
        SetItemBarStatus();
    }

    private void SetItemBarStatus() {
        if (itemHeld == false) { RemoveFromItemBar(); }
        else if (durationStopwatch.IsRunning == true) { UpdateItemBar(ItemStatusBar.ItemState.Active); }
        else { UpdateItemBar(ItemStatusBar.ItemState.Disabled); }
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo) {
        // A roll of 0.15 passes and 0.25 does not. A running boost also blocks new ones, so boosts
        // never stack.
        if (UnityEngine.Random.value >= activationChance) { return; }
        if (durationStopwatch.IsRunning == true)          { return; }
        parentPlayer.StartCoroutine(BoostDashCharges());
    }

    private IEnumerator BoostDashCharges() {
        PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(7, 
                                                                    parentPlayer.attackOriginTrans.position);
        SoundManager.PlayAudioWithDistance("MagicianSparkle", parentPlayer.attackOriginTrans.position);
        // have to use a separate non-static stopwatch because we apply a huge modifier
        durationStopwatch.IsRunning = true;
        ModifyDashSkills(true);
        SetItemBarStatus();

        while (durationStopwatch.IsRunning == true) { yield return(null); }
        ModifyDashSkills(false);
        SetItemBarStatus();
    }

    private void ModifyDashSkills(bool givenStatus) {
        // ModifySkills applies ApplyChargeMod only to the skills that IsChargeDashConditional
        // accepts.
        Player.ModifySkills(parentPlayer, IsChargeDashConditional, ApplyChargeMod, 
                            givenStatus);
    }

    private bool IsChargeDashConditional(Player.SkillState givenSkill) {
        if(givenSkill == null)        { return(false); }
        if(givenSkill.isChargeSkill == false) { return(false); }
        if(givenSkill.isDash == false)        { return(false); }
        return(true);
    }

    private void ApplyChargeMod(Player.SkillState givenSkill, bool givenStatus) {
        givenSkill.cooldownRef.maxChargeStat.Modify(chargeMod, givenStatus);
        // When enabling, the cooldown is reset right after the max charges are raised.
        if(givenStatus == true) { givenSkill.cooldownRef.Reset(); }

        else { givenSkill.StartCooldownTimer(chargeIncrease, true); }
    }    
}
