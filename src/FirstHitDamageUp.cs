using UnityEngine;

/// <summary>
/// Trades extra damage taken for bonus damage on first hits. While active, the parent player's
/// damage-taken stat carries a multiplicative mod built from the 0.35 multiplier. A global
/// take-damage-enter handler raises the damage of the owner's hits on full-health, non-destructible
/// targets by the same fraction. SetModStatus applies or removes the mod and the handler together.
/// </summary>
public class FirstHitDamageUp : Item {
    public static string staticID = "FirstHitDamageUp";
    private static float dmgMultiplier = 0.35f;

    private NumVarStatMod hurtMod;
    
    public FirstHitDamageUp() {
        ID = FirstHitDamageUp.staticID;
        category = Category.Offense;
        isCursed = true;
        // The same 0.35 drives both this mod and the bonus added in OnGlobalTakeDamage.
        hurtMod = new NumVarStatMod(ID, dmgMultiplier, 10, VarStatModType.Multiplicative, false);
    }

    // extra info -------------------------------------------------------------

    protected override string ExtraInfo { get { return(PercentToStr(dmgMultiplier, "+")); } }

    // methods ----------------------------------------------------------------

    public override void Activate() { SetModStatus(true); }
    public override void Deactivate() { SetModStatus(false); }

    private void SetModStatus(bool givenStatus) {
        if(SetParentAsPlayer() == false) { return; }

        // The same call applies the mod when givenStatus is true and removes it when false.
        parentPlayer.health.damageTakenStat.Modify(hurtMod, givenStatus);        

        Health.globalTakeDamageEnterHandlers -= OnGlobalTakeDamage;
        if (givenStatus == true) { Health.globalTakeDamageEnterHandlers += OnGlobalTakeDamage; }
    }

    public void OnGlobalTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null, 
                                   Entity hurtEntity = null) {
        if (givenAtkInfo.skillCategory != parentSkillCategory) { return; }
        if (hurtEntity is Destructible)                        { return; }
        if (hurtEntity == null || hurtEntity.health == null)   { return; }
        // Only targets at exactly full health qualify, so a target at 99% gets no bonus.
        if (hurtEntity.health.HealthPercentage < 1.0f)         { return; }

        // ceiling allows each hit to do at least 1 extra damage
        givenAtkInfo.damage += Mathf.CeilToInt(givenAtkInfo.damage * dmgMultiplier);
    }
}
