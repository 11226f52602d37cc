/*
 * Cursed hub item that affects every active player, not just its holder. It turns on health
 * degeneration and adds a damage mod to each skill on entry, scaled by missing health, then
 * removes it on exit. It also heals a player by 10% of the damage each of their non-status hits
 * deals. Skill hooks are attached per player, while the damage hook is a global static event.
 */
using System;
using System.Linq;
using UnityEngine;

public class VampireSoul : Item
{
    public static string staticID = "VampireSoul";
    private float vampRate = 0.10f;
    private NumVarStatMod damageMod;
    private BoolVarStatMod degenMod;
    private int healAmount;

    public VampireSoul()
    {
        ID = staticID;
        category = Item.Category.Offense;
        isCursed = true;
        hubOnly = true;
        damageMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative);
        degenMod = new BoolVarStatMod(ID, true, 10);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    public virtual void SetModStatus(bool givenStatus)
    {
        // Loops over activePlayers as of this call, so players who join later get no degen or
        // skill hooks until it runs again.
        foreach (Player pp in GameController.activePlayers)
        {
            pp.degenHealth.Modify(degenMod, givenStatus);
            pp.skillEnterEventHandlers -= new Player.SkillEventHandler(OnSkillEnter);
            pp.skillExitEventHandlers -= new Player.SkillEventHandler(OnSkillExit);
            if (givenStatus)
            {
                pp.skillEnterEventHandlers += new Player.SkillEventHandler(OnSkillEnter);
                pp.skillExitEventHandlers += new Player.SkillEventHandler(OnSkillExit);
            }
        }
        Health.globalTakeDamageActualHandlers -= new Health.GlobalOnTakeDamageHandler(OnDamageDealt);
        if (givenStatus)
        {
            Health.globalTakeDamageActualHandlers += new Health.GlobalOnTakeDamageHandler(OnDamageDealt);
        }
    }

    private void OnSkillEnter(Player.SkillState givenSkill)
    {
        ModifySkill(givenSkill, true);
    }

    private void OnSkillExit(Player.SkillState givenSkill)
    {
        ModifySkill(givenSkill, false);
    }

    private void ModifySkill(Player.SkillState givenSkill, bool givenStatus)
    {
        if (givenSkill == null)
        {
            return;
        }
        if (givenStatus)
        {
            // Missing-health fraction clamped to 0..1: at 30% health the mod value becomes 0.7,
            // and at full health it is 0.
            damageMod.modValue = Mathf.Clamp01(1f - givenSkill.parent.health.HealthPercentage);
            givenSkill.skillData.AddMod(StatData.damageStr, damageMod);
            return;
        }
        // Removed by ID, so the value written at entry does not need to match.
        givenSkill.skillData.RemoveMod(StatData.damageStr, damageMod.ID);
    }

    private void OnDamageDealt(AttackInfo givenAtkInfo, Entity atkEntity, Entity hurtEntity)
    {
        if (atkEntity == null || !(atkEntity is Player) || hurtEntity is Destructible || hurtEntity is Pinata || givenAtkInfo == null || givenAtkInfo.isStatusEffect)
        {
            return;
        }
        // Truncating cast: 25 damage gives 2 health, while anything under 10 gives 0 and the check
        // below skips healing.
        this.healAmount = (int)(givenAtkInfo.damage * vampRate);
        if (this.healAmount > 0 && atkEntity.health.CurrentHealthValue > 0 && !atkEntity.fsm.currentStateName.Contains("Dead"))
        {
            atkEntity.health.RestoreHealth(this.healAmount, true, true, false, true);
        }
    }
}
