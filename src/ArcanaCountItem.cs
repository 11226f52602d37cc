/*
 * Items whose strength scales with how many of the player's skill states pass a per-item test,
 * usually being unlocked and of one element. ArcanaCountItem.SetStatus counts qualifying skills on
 * activation and passes the count to ApplyMods. The element subclasses turn that count into a
 * trigger chance. Only when the base call returns true do they subscribe a player or health event
 * that rolls against that chance. Each element item names ArcanaCountGroupItem as its group, and
 * activation is refused once GroupItemCreated reports that group item.
 */
using System;
using UnityEngine;

public class ArcanaCountItem : Item
{
    /// <summary>
    /// Kept between calls, so deactivation passes the count from the last activation to ApplyMods.
    /// </summary>
    public int arcanaCount;

    public ArcanaCountItem()
    {
    }

    public override void Activate()
    {
        SetStatus(true);
    }

    public override void Deactivate()
    {
        SetStatus(false);
    }

    public virtual bool SetStatus(bool givenStatus)
    {
        // Only activation is blocked here; deactivation continues so handlers can be removed.
        // Subclasses rely on a false return to skip their event wiring.
        if (givenStatus && GroupItemCreated(ArcanaCountGroupItem.staticID))
            return false;

        if (!SetParentAsPlayer())
            return false;

        SetParentSkillCategory();

        if (givenStatus)
        {
            arcanaCount = 0;
            // With the default ArcanaConditional, every entry in skillStates counts.
            foreach (var ss in parentPlayer.skillStates)
            {
                if (ArcanaConditional(ss))
                    arcanaCount++;
            }
        }

        ApplyMods(givenStatus, arcanaCount);

        return true;
    }

    public virtual bool ArcanaConditional(Player.SkillState givenSkill)
    {
        return true;
    }

    public virtual void ApplyMods(bool givenStatus, int givenCount)
    {
    }
}

public class EleArcanaUnlockCountItem : ArcanaCountItem
{
    public ElementType element;
    public float baseChance, incChance;
    public NumVarStatMod chanceMod;

    public EleArcanaUnlockCountItem(string givenID, ElementType givenElement, float givenBase = 0.02f, float givenIncrease = 0.005f) : base()
    {
        ID = givenID;
        element = givenElement;
        parentGroupID = ArcanaCountGroupItem.staticID;
        
        baseChance = givenBase;
        incChance = givenIncrease;
        // Starts at the base chance; ApplyMods replaces it on each activation.
        chanceMod = new NumVarStatMod(givenID, baseChance, 10, VarStatModType.Additive, false);
    }

    protected override string ExtraInfo
    {
        get { return PercentToStr(chanceMod, "+"); }
    }

    public override bool ArcanaConditional(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isUnlocked && givenSkill.element == element;
    }

    public override void ApplyMods(bool givenStatus, int givenCount)
    {
        if (!givenStatus)
            return;

        // With the defaults and four unlocked skills of this element, 0.02 + 0.005 * 4 = 0.04, a
        // 4% chance per trigger.
        chanceMod.modValue = baseChance + incChance * givenCount;
    }
}

public class FireArcanaCountItem : EleArcanaUnlockCountItem
{
    public static string staticID = "FireArcanaCountItem";

    private NumVarStatMod damageMod;

    /// <summary>
    /// Set on enter and cleared on exit, so OnSkillExit removes the damage mod only after an entry
    /// that added it.
    /// </summary>
    private bool modApplied;

    public FireArcanaCountItem() : base(staticID, ElementType.Fire)
    {
        category = Item.Category.Offense;

        damageMod = new NumVarStatMod(staticID, 1f, 10, VarStatModType.LateMultiplicative, false);
    }

    public override bool SetStatus(bool givenStatus)
    {
        if (!base.SetStatus(givenStatus))
            return false;

        parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
        parentPlayer.skillExitEventHandlers -= OnSkillExit;
        if (givenStatus)
        {
            parentPlayer.skillEnterEventHandlers += OnSkillEnter;
            parentPlayer.skillExitEventHandlers += OnSkillExit;
        }

        return true;
    }

    private void OnSkillEnter(Player.SkillState givenSkill)
    {
        // The chance is rolled first; basic skills, dash skills and skills without skill data
        // never get the bonus.
        modApplied = UnityEngine.Random.value < chanceMod.modValue && givenSkill != null && givenSkill.skillData != null
            && !givenSkill.isBasic && !givenSkill.isDash;

        if (modApplied)
        {
            givenSkill.skillData.AddMod(StatData.damageStr, damageMod);
            CreateBurst(parentPlayer.attackOriginTrans.position);
        }
    }
    
    private void OnSkillExit(Player.SkillState givenSkill)
    {
        if (modApplied && givenSkill != null && givenSkill.skillData != null)
            givenSkill.skillData.RemoveMod(StatData.damageStr, staticID);

        modApplied = false;
    }

    private void CreateBurst(Vector2 givenPosition)
    {
        FlameBurst.CreateBurst(givenPosition);
        SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", givenPosition, overrideVol: 0.125f, overridePitch: SoundManager.StandardPitchRange);
    }
}

public class AirArcanaCountItem : EleArcanaUnlockCountItem
{
    public static string staticID = "AirArcanaCountItem";

    private Player.BaseDashState dashSkill;
    private ParticleEffect currentEffect;
    
    private NumVarStatMod evadeMod;

    private bool modApplied, evadeApplied;

    private float evadeChance;

    /// <summary>
    /// Lower base and higher step than the defaults: with three air skills the cooldown chance is
    /// 0.012 + 0.008 * 3 = 0.036.
    /// </summary>
    public AirArcanaCountItem() : base(staticID, ElementType.Air, 0.012f, 0.008f)
    {
        category = Item.Category.Defense;

        evadeMod = new NumVarStatMod(staticID, 1f, 10, VarStatModType.Additive, false);
    }

    protected override string ExtraInfo
    {
        get { return PercentToStr(chanceMod, "+") + " | " + PercentToStr(evadeChance, "+"); }
    }

    public override bool SetStatus(bool givenStatus)
    {
        if (!base.SetStatus(givenStatus))
            return false;

        parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
        parentPlayer.skillExitEventHandlers -= OnSkillExit;
        if (givenStatus)
        {
            parentPlayer.skillEnterEventHandlers += OnSkillEnter;
            parentPlayer.skillExitEventHandlers += OnSkillExit;
        }

        return true;
    }

    public override void ApplyMods(bool givenStatus, int givenCount)
    {
        if (!givenStatus)
            return;

        // Evade chance grows on its own scale; for example, three air skills give 0.1 + 0.025 * 3
        // = 0.175.
        evadeChance = 0.1f + 0.025f * givenCount;
        chanceMod.modValue = baseChance + incChance * givenCount;
    }
    
    private void OnSkillEnter(Player.SkillState givenSkill)
    {
        // Only dash skills that are BaseDashState instances react. The evade and cooldown rolls
        // are independent, so both, one or neither can apply.
        if (!givenSkill.isDash || !(givenSkill is Player.BaseDashState))
            return;

        evadeApplied = UnityEngine.Random.value <= evadeChance;
        if (evadeApplied)
        {
            parentPlayer.health.evadeStat.AddMod(evadeMod);
            SetEffectStatus(true);
        }

        modApplied = UnityEngine.Random.value < chanceMod.modValue;
        if (modApplied)
        {
            dashSkill = givenSkill as Player.BaseDashState;
            // Marks the dash's cooldown as ready and tells it not to start one, so the dash can be
            // used again at once.
            dashSkill.disableStartCooldown = true;
            dashSkill.cooldownReady = true;

            PoolManager.GetPoolItem<ParticleEffect>("SparkleAura")
                .Emit(7, parentPlayer.attackOriginTrans.position);
            SoundManager.PlayAudioWithDistance("MagicianSparkle", parentPlayer.attackOriginTrans.position, overridePitch: 1.25f);
        }
    }

    private void OnSkillExit(Player.SkillState givenSkill)
    {
        // Undoes the evade bonus and its visual effect when the skill ends.
        if (evadeApplied)
        {
            parentPlayer.health.evadeStat.RemoveMod(evadeMod);
            SetEffectStatus(false);
        }
    }

    private void SetEffectStatus(bool givenStatus)
    {
        if (givenStatus)
        {
            currentEffect = Globals.ChaosInst<ParticleEffect>(Player.UseWindDefense.EffectPrefab, null, parentPlayer.attackOriginTrans.position);
            currentEffect.Emit(20, null, Player.UseWindDefense.evadeEffectOverride);
            currentEffect.followTransform = parentPlayer.attackOriginTrans;
        }
        else
        {
            if (currentEffect != null)
            {
                if (currentEffect.gameObject != null)
                    UnityEngine.Object.Destroy(currentEffect.gameObject, 1f);

                currentEffect = null;
            }
        }
    }
}

public class EarthArcanaCountItem : EleArcanaUnlockCountItem
{
    public static string staticID = "EarthArcanaCountItem";

    /// <summary>
    /// Defensive item: the chance is 0.016 plus 0.004 per unlocked earth skill.
    /// </summary>
    public EarthArcanaCountItem() : base(staticID, ElementType.Earth, 0.016f, 0.004f)
    {
        category = Item.Category.Defense;
    }

    public override bool SetStatus(bool givenStatus)
    {
        if (!base.SetStatus(givenStatus))
            return false;

        parentPlayer.health.takeDamageEnterHandlers -= OnTakeDamage;
        if (givenStatus)
        {
            parentPlayer.health.takeDamageEnterHandlers += OnTakeDamage;
        }

        return true;
    }

    private void OnTakeDamage(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // Proceeds only when the roll is below the chance, the hit isn't a status effect, no guard
        // is pending and the player isn't already parrying or hurt, so one hit can't start a
        // second parry.
        if (UnityEngine.Random.value >= chanceMod.modValue || parentPlayer == null || givenAtkInfo == null || givenAtkInfo.isStatusEffect ||
            parentPlayer.health.GuardNextAtk || parentPlayer.fsm.currentState is Player.ParryState ||
            parentPlayer.fsm.currentState is Entity.HurtState)
        {
            return;
        }

        // Turns the incoming hit into a parry. It guards the next attack, plays debris, spark,
        // sound, camera shake and a brief time-scale change, aims the player's dash vector along
        // the attack, and forces ParryState.
        parentPlayer.health.GuardNextAtk = true;
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(10, parentPlayer.hurtBoxTransform.position, RockDebrisEmitter.SmallCircleFastExplosionOverride);
        SoundManager.PlayWithDistAndSPR("EarthDust", parentPlayer.hurtBoxTransform.position, 1f);

        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, givenAtkInfo.attackerPosition, givenAtkInfo.targetPosition);
        CameraController.ShakeCamera(0.1f);
        TimeScaleController.SetTimeScaleDelayOverRealTime(0.0625f, 0.01f, true, true);
        parentPlayer.movement.dashVector = givenAtkInfo.attackingVector;
        parentPlayer.fsm.ChangeState(Player.ParryState.staticID, true);
        if (parentPlayer.parryEventHandlers != null)
            parentPlayer.parryEventHandlers(givenAtkInfo, -givenAtkInfo.attackingVector);
    }
}

public class LightningArcanaCountItem : EleArcanaUnlockCountItem
{
    public static string staticID = "LightningArcanaCountItem";

    /// <summary>
    /// Field names of the skill data that the two mods below attach to.
    /// </summary>
    private static string hsFieldStr = "hitStunDurationModifier";
    private static string odFieldStr = "overdriveProgressMultiplier";

    private NumVarStatMod hitStunMod, overdriveMod;

    private bool modApplied;

    public LightningArcanaCountItem() : base(staticID, ElementType.Lightning)
    {
        category = Item.Category.Offense;

        // Additive 3 on hit stun and multiplicative 1 on overdrive progress, added only for the
        // duration of a triggered skill.
        hitStunMod = new NumVarStatMod(staticID, 3f, 10, VarStatModType.Additive, false);
        overdriveMod = new NumVarStatMod(staticID, 1f, 10, VarStatModType.Multiplicative, false);
    }

    public override bool SetStatus(bool givenStatus)
    {
        if (!base.SetStatus(givenStatus))
            return false;

        parentPlayer.skillEnterEventHandlers -= OnSkillEnter;
        parentPlayer.skillExitEventHandlers -= OnSkillExit;
        if (givenStatus)
        {
            parentPlayer.skillEnterEventHandlers += OnSkillEnter;
            parentPlayer.skillExitEventHandlers += OnSkillExit;
        }

        return true;
    }

    private void OnSkillEnter(Player.SkillState givenSkill)
    {
        modApplied = UnityEngine.Random.value < chanceMod.modValue && givenSkill != null && givenSkill.skillData != null
            && !givenSkill.isBasic && !givenSkill.isDash;

        if (modApplied)
        {
            givenSkill.skillData.AddMod(hsFieldStr, hitStunMod);
            givenSkill.skillData.AddMod(odFieldStr, overdriveMod);
            // Audio is turned off on the returned burst; the lightning strike spawns at the
            // player's position, not at the attack origin.
            LightningBurst.CreateBurst(parentPlayer.attackOriginTrans.position, string.Empty, string.Empty, 1, 1f, false).playAudio = false;
            Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, parentPlayer.transform.position);
        }
    }

    private void OnSkillExit(Player.SkillState givenSkill)
    {
        if (modApplied && givenSkill != null && givenSkill.skillData != null)
        {
            givenSkill.skillData.RemoveMod(hsFieldStr, staticID);
            givenSkill.skillData.RemoveMod(odFieldStr, staticID);
        }
    }
}

public class WaterArcanaCountItem : EleArcanaUnlockCountItem
{
    public static string staticID = "WaterArcanaCountItem";

    public WaterArcanaCountItem() : base(staticID, ElementType.Water)
    {
        category = Item.Category.Misc;
    }

    public override bool SetStatus(bool givenStatus)
    {
        if (!base.SetStatus(givenStatus))
            return false;

        parentPlayer.skillExecEventHandlers -= OnSkillExec;
        if (givenStatus)
        {
            parentPlayer.skillExecEventHandlers += OnSkillExec;
        }

        return true;
    }

    private void OnSkillExec(Player.SkillState givenSkill)
    {
        // Basic and dash skills never trigger the cooldown cut.
        if (parentPlayer == null || givenSkill == null || givenSkill.isBasic || givenSkill.isDash)
            return;

        if (UnityEngine.Random.value < chanceMod.modValue)
        {
            for (int i = parentPlayer.assignedSkills.Length - 1; i >= 0; i--)
            {
                // Every assigned, non-null skill gets ReduceTimePercentage(0.5f) on its cooldown,
                // including the skill just executed if it is assigned.
                if (parentPlayer.assignedSkills[i] != null)
                    parentPlayer.assignedSkills[i].cooldownRef.ReduceTimePercentage(0.5f);
            }
            // Two water effects are emitted one and two units above the player, each pointing
            // down.
            Vector2 spawnPosition = parentPlayer.transform.position + Vector3.up;
            PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, spawnPosition, localEulerAngles: Globals.GetRotationVector(Vector2.down));
            PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, spawnPosition + Vector2.up, localEulerAngles: Globals.GetRotationVector(Vector2.down));
            SoundManager.PlayWithDistAndSPR("WaterArcBasic", spawnPosition, 0.8f);
        }
    }
}

/// <summary>
/// Has no behaviour of its own here. Its ID serves as parentGroupID for the element items and as
/// the key ArcanaCountItem checks with GroupItemCreated.
/// </summary>
public class ArcanaCountGroupItem : GroupItem
{
    public static string staticID = "ArcanaCountGroupItem";

    public ArcanaCountGroupItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }
}
