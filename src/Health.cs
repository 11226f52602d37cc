using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
    This script handles entity health and ui related to the entity's health.
    The code below also acts a central point for retrieving modifications to attacks
    so that all components of an attack interacts together as expected.
*/
[AddComponentMenu("Chaos/Components/Health")]
public class Health : ComponentBase
{
    // Used by DoctorPlacebo.cs to increment overdrive separately for each placebo heal
    public delegate void HandleOverdriveEvent(Health health, AttackInfo curAtkInfo);
    /// <summary>
    /// Static and shared by every Health instance. Subscribers must unsubscribe themselves.
    /// </summary>
    public static HandleOverdriveEvent handleOverdriveEvent;

    // Modifier for all incoming damage
    public static float globalDamageTakenModifier = 1.0f;

    // Critical Healing
    //======================
    // Stat that stores the crit modifier for healing
    public SyncedNumVarStat critHealModStat = new SyncedNumVarStat(0.01f);
    // Store whether heal is a crit or not
    private bool isCriticalHeal = false;

    // Overdrive tracking is a game wide process, not character specific,
    // thus the tuple is the attack key (<atkID>_<atkLvl>) and the timestamp of the attack.
    // Note: Attacks with more projectiles will have the same timestamp in their attackinfo, hence 'odSingleIncrease' dictates singular use of OD.
    //       OD progression currently uses constODPMultiplier * damage * odProgMultiplier, so this scales excessively with multihits.
    private const float constODPMultiplier = 0.25f;
    private float tempODIncAmount = 0f;
    /// <summary>
    /// Static, so overdrive deduplication is shared across every target. Hitting a second enemy
    /// with the same projectile in the same frame does not count again.
    /// </summary>
    public static Dictionary<int, Tuple<string, float>> atkObjIDDict = new Dictionary<int, Tuple<string, float>>();

    // Damage Taken Modifier
    //=====================
    public SyncedNumVarStat damageTakenStat;

    // Hit Stun Modifier
    //=====================
    public SyncedNumVarStat hitStunModifierStat;
    // Knockback Multiplier Modifier
    //=====================
    public SyncedNumVarStat knockbackModifierStat;

    // Healing
    //=====================
    private int healRestoreAmount = 0;
    public SyncedNumVarStat healModifierStat;  // Heal Modifier
    public SyncedNumVarStat damageCapStat;  // % damage cap for enemies

    // Behvaiour
    //
    //============================
    public enum HitMaterial
    {
        Default = 0,
        Stone = 1,
    }
    public HitMaterial hitMaterial;

    // Used when entity is healed
    public delegate void HealEventHandler(int givenValue, int overhealAmount = 0);
    public HealEventHandler healEventHandlers;

    // Used for non final amounts
    public delegate void HealEnterEventHandler(ref int healAmount);
    public HealEnterEventHandler healEnterEventHandlers;

    // Used when entity has evaded an attack
    public delegate void EvadeEventHandler();
    public EvadeEventHandler evadeEventHandlers;

    // Used when entity takes DoT damage
    public delegate void DoTEventHandler(AttackInfo givenAtkInfo, ElementType dotElement, Entity attackEntity = null, Entity hurtEntity = null);
    public static DoTEventHandler globalDoTEventHandlers;

    // Useful for getting modifiable data from attack before use, or if we need to handle data before an attack takes effect
    public delegate void OnTakeDamageHandler(AttackInfo givenAtkInfo, Entity attackEntity = null);
    public OnTakeDamageHandler takeDamageEnterHandlers;
    public delegate void OnTakeDamageHandlerWithHurtEntity(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null);
    public OnTakeDamageHandlerWithHurtEntity takeDamageEnterHandlersWithHurtEntity;
    public delegate void GlobalOnTakeDamageHandler(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null);
    public static GlobalOnTakeDamageHandler globalTakeDamageEnterHandlers;

    // Used when the attack has connected
    public OnTakeDamageHandler takeDamageEventHandlers;

    // Used when entity takes attack that gets through defense 0 or 0
    public OnTakeDamageHandler takeDamageActualHandlers;
    public static GlobalOnTakeDamageHandler globalTakeDamageActualHandlers; // specific to placebo removal

    // Used when the attacks hits player shield
    public OnTakeDamageHandler preShieldEventHandlers;

    // Used when the entity has guarded the attack
    public delegate void GuardEventHandler(AttackInfo givenAtkInfo);
    public GuardEventHandler guardEventHandlers;

    // Used when the entity has shielded the attack
    public delegate void ShieldEventHandler(AttackInfo givenAtkInfo, int shieldExpended);
    public ShieldEventHandler shieldEventHandlers;

    // Used when the entity gains a shield (that isn't from shielding)
    public delegate void ShieldGainEventHandler(int shieldGained);
    public ShieldGainEventHandler shieldGainEventHandlers;

    // Used when entity dies
    public delegate void DeathEventHandler(Entity entity);
    public DeathEventHandler deathEventHandlers;

    // Health Stats
    //=====================
    public NumVarStat healthStat;
    private int calcOverHeal = 0;
    public BoolVarStat allowOverheal; // used by players

    // Shield Stats
    //=====================
    public NumVarStat shieldStat;  // Amount of damage the current shield can block.
    private bool attackShielded = false;
    private bool guardNextAtk = false;  // used to forcibly guard the next incoming attack
    public bool passThroughAttack; // used to make attack without doing any damage

    // Defensive Stats
    //=====================
    // All bases are defined as percentage as a decimal value between 0 and 1
    public SyncedNumVarStat armorStat;  // Armor reduces physical damage
    public SyncedNumVarStat evadeStat;  // Evasion avoids attacks entirely

    // Elemental Modifiers
    //=====================
    protected static float baseEleBoostValue = 0.1f;
    public static Dictionary<ElementType, ElementType> eleWheelDict = new Dictionary<ElementType, ElementType>() {
        { ElementType.Fire, ElementType.Water },
        { ElementType.Air, ElementType.Fire },
        { ElementType.Earth, ElementType.Air },
        { ElementType.Lightning, ElementType.Earth },
        { ElementType.Water, ElementType.Lightning },
    };

    public Dictionary<ElementType, SyncedNumVarStat> elemModDict = new Dictionary<ElementType, SyncedNumVarStat>() {
        { ElementType.Fire, new SyncedNumVarStat(1.0f) },
        { ElementType.Air, new SyncedNumVarStat(1.0f) },
        { ElementType.Earth, new SyncedNumVarStat(1.0f) },
        { ElementType.Lightning, new SyncedNumVarStat(1.0f) },
        { ElementType.Water, new SyncedNumVarStat(1.0f) },
        { ElementType.Chaos, new SyncedNumVarStat(1.0f) },
    };
    public Dictionary<ElementType, SyncedNumVarStat> statusResDict = new Dictionary<ElementType, SyncedNumVarStat>() {
        { ElementType.Fire, new SyncedNumVarStat(1.0f) },
        { ElementType.Air, new SyncedNumVarStat(1.0f) },
        { ElementType.Earth, new SyncedNumVarStat(1.0f) },
        { ElementType.Lightning, new SyncedNumVarStat(1.0f) },
        { ElementType.Water, new SyncedNumVarStat(1.0f) },
        { ElementType.Chaos, new SyncedNumVarStat(1.0f) },
    };

    // Status Effects
    //=====================
    private OverheadNumberIcon overHeadIcon;
    private ElementType statusElementType;
    [HideInInspector] public ElementType entityElement;

    // Used to disable damage while keeping all other interactions intact (pvp)
    public bool invulnerable = false;
    //=====================
    private bool showInvulnerableMsg = true;
    public BoolVarStat deathProof = new BoolVarStat(false);  // Used to disable death, when an entity's health is reduced to 1, it becomes 1.

    // Mods
    //=====================
    // Directional
    public static BoolVarStatMod skillIgnoreMod = new BoolVarStatMod("skillIgnoreMod", true, priority: 10);
    // Undirectional
    public static BoolVarStatMod baseIgnoreMod = new BoolVarStatMod("baseIgnoreMod", true);
    //=============================    
    [HideInInspector] public BoolVarStat ignoreHurtVarStat = new BoolVarStat(false);
    public bool applyIgnoreHurtMod = false;  // Add mod during awake
    //=============================    
    [HideInInspector] public BoolVarStat ignoreKnockbackVarStat = new BoolVarStat(false);
    public bool applyIgnoreKnockbackMod = false;  // Add mod during awake
    //=============================
    public bool ignoreGrab = false;
    //=============================
    public bool ignoreHitStunDurationModifier = false; // Disable attack's hit stun duration modifier
    public BoolVarStat ignoreBurn; // Fire
    public BoolVarStat ignoreSlow; // Air
    public BoolVarStat ignorePoison; // Earth
    public BoolVarStat ignoreShock; // Lightning
    public BoolVarStat ignoreFreeze; // Water
    //=============================
    public bool ignoreOverdriveProgress = false;  // Used to disable overdrive fill on hit
    public bool forceOverdriveGain = false;  // Used to forch overdrive fill on hit if ignoreOverdriveProgress is true
    public bool ignorePlayerEndStats = false;  // Used to disable PlayerEndStats interaction
    //=============================
    public bool evadeCrit = false;  // Used to disable critical strikes (pvp)
    //=============================
    public bool flashRedOnHit;  // Used to flash on hurt (can disable for hazards)
    public bool showHitSpark = true;  // Used to emit hit sparks
    public static ParticleSystemOverride playerHitSparkPSysOverride;  // Player's current hit sparks by default
    //=============================
    public bool faceHurtDirection = true;  // Used to disable hurt direction
    //=============================
    public bool showDamageNumbers = true;  // Used to disable showing damage numbers
    private bool calcShowDamageNumbers;  // Used to reflect the damage numbers show chain
    //=============================
    public bool useHurtBoxTransform = true;  // Used to place hit effects at the hurt box
    //=============================
    private SpriteRenderer[] spriteList;
    public List<SpriteRenderer> entitySprites;
    private Color originalColor;

    // Colours //
    //=========//
    public static Color playerHurtColor = new Color(0.6f, 0f, 0f, 0.5f);
    /// <summary>
    /// Colour components above 1 are passed through unchanged by Color.
    /// </summary>
    public static Color criticalColor = new Color(1f, 9f, 0f, 0.5f);
    public static Color healColor = new Color(0f, 0.8f, 0f, 1f);
    public static Color boostedDmgColor = new Color(1f, 0.7f, 0.2f);
    public static Color reducedDmgColor = new Color(0.2f, 0.7f, 1f);
    public static Color shieldedColor = new Color(0f, 1f, 1f, 0.6f);

    private Color textColor;
    private Color borderColor;
    private float textSizeScale;

    private Player playerEntity;
    private Enemy enemyEntity;
    public Destructible destructibleEntity;

    // Override coroutine functionality with a stopwatch.
    private int invulnerabilityStopwatchID;
    private bool invulnerableCoroutineActive = false;

    public AttackInfo lastAttack;
    private AttackInfo lastAttackEnd; // used for the last attack that came through. Useful for when OtherEffect causes MaxHealth change which triggers Freeze

    private AttackInfo currentAtkInfo;
    private float currentDmgVal;
    private float preCalcDmgVal; // the initial damage against the healthbar before shields affect it. To compare with currentDmgVal to show visual text for edit.
    private Transform currentTransform; // gets which transform the attack collided with 
    private Vector2 currentPosition;
    private string dmgTextStr;
    private string impactAudioID;
    private bool minDmgRequired = false; // used to ensure a hit connect knocks back with a minimum 1 dmg
    private int eleDmgModVal = 0;
    private ElementType tempEleType;

    private WaitForSeconds waitForFlashDelay = new WaitForSeconds(0.1f);

    public int CurrentHealthValue {
        get
        {
            return (int)healthStat.CurrentValue;
        }
        set
        {
            healthStat.CurrentValue = value;
        }
    }

    public float HealthPercentage {
        get
        {
            return healthStat.CurrentValue / healthStat.ModifiedValue;
        }
    }

    public int CurrentShieldValue {
        get {

            return (int)shieldStat.CurrentValue;
        }
        set
        {
            float previousShield = shieldStat.CurrentValue;
            // Don't allow negative shields
            shieldStat.CurrentValue = Mathf.Max(0, value);

            // Only an assignment that raises the shield plays the full-shield sound and raises
            // the gain event with the new total.
            if (value > 0 && value > previousShield)
            {
                SoundManager.PlayAudio("FullShield");

                if (shieldGainEventHandlers != null) shieldGainEventHandlers(value);
            }
        }
    }

    public float ShieldPercentage {
        get
        {
            // The maximum is floored at 1 to avoid dividing by zero when the maximum shield is 0.
            return shieldStat.CurrentValue / Mathf.Max(1, shieldStat.ModifiedValue);
        }
    }

    public bool GuardNextAtk {
        get
        {
            return guardNextAtk;
        }
        set
        {
            guardNextAtk = value;
        }
    }

    public bool IgnoreHurtState {
        get
        {
            return ignoreHurtVarStat.CurrentValue;
        }
    }

    public bool IgnoreKnockback {
        get
        {
            return ignoreKnockbackVarStat.CurrentValue;
        }
    }

    void Awake()
    {
        entitySprites = new List<SpriteRenderer>();
        spriteList = transform.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRenderer in spriteList)
        {
            if (spriteRenderer.gameObject.name.Contains("Sprite"))
            {
                entitySprites.Add(spriteRenderer);
                // Only the first sprite whose name contains "Sprite" is collected and its colour
                // recorded.
                originalColor = spriteRenderer.color;
                break;
            }
        }

        // Keeps the health stat's minimum at 1.
        healthStat.minMaxVal = 1.0f;

        // We create the necessary stats
        allowOverheal = new BoolVarStat();
        shieldStat = new NumVarStat(100);
        shieldStat.CurrentValue = 0f;
        damageTakenStat = new SyncedNumVarStat(1.0f);
        hitStunModifierStat = new SyncedNumVarStat(1.0f);
        knockbackModifierStat = new SyncedNumVarStat(1.0f);
        healModifierStat = new SyncedNumVarStat(1.0f);
        // -1 disables the damage cap until a positive value is set.
        damageCapStat = new SyncedNumVarStat(-1.0f);

        if (applyIgnoreHurtMod)
        {
            ignoreHurtVarStat.AddMod(baseIgnoreMod);
        }

        if (applyIgnoreKnockbackMod)
        {
            ignoreKnockbackVarStat.AddMod(baseIgnoreMod);
        }
    }


    public override void Start()
    {
        base.Start();

        if (playerHitSparkPSysOverride == null)
        {
            playerHitSparkPSysOverride = new ParticleSystemOverride() { startColor = new Color32(214, 11, 11, 255) };
        }

        if (entityScript != null)
        {
            if (entityScript is Player)
            {
                playerEntity = entityScript as Player;
            }
            if (entityScript is Enemy)
            {
                enemyEntity = entityScript as Enemy;
            }
            if (entityScript is Destructible)
            {
                destructibleEntity = entityScript as Destructible;
            }
        }
    }

    // Main take damage function where we implement the calculations 
    public virtual bool TakeDamage(AttackInfo givenAttackInfo, Entity attackEntity = null, bool critPreCalculated = false)
    {
        if (parentFSM != null)
        {
            if (parentFSM.currentStateName.Contains("Dead"))
            {
                return false;
            }
        }

        // The attack info is copied because the steps below rewrite its damage, crit and knockback
        // fields. The caller's instance and other targets hit by the same attack stay untouched.
        currentAtkInfo = new AttackInfo(givenAttackInfo); // need to create a new atkinfo since we will be modifying damage amounts
        // The timestamp is set here, so every projectile that lands in the same frame shares one
        // time. HandleOverdriveProgress relies on that to count a volley once.
        currentAtkInfo.time = Time.time;

        // Fallback: If attackInfo was not given with its entity member initialised, do it now
        if (currentAtkInfo.entity == null)
        {
            currentAtkInfo.entity = attackEntity;
        }

        if (attackEntity == null)
        {
            attackEntity = currentAtkInfo.entity;
        }

        // Just play effects hit.
        currentTransform = useHurtBoxTransform && entityScript != null ? entityScript.hurtBoxTransform : transform;

        if (currentTransform == null) // occurs when testing with a pseudoplayerhurt
        {
            return false;
        }

        currentPosition = currentTransform.position;

        // When the attacker is a player, the crit flag is taken from that player's placebo status.
        // A false status leaves it non-critical.
        if (!currentAtkInfo.isCritical)
        {
            if (attackEntity != null && attackEntity is Player)
            {
                currentAtkInfo.isCritical = DoctorPlacebo.placeboStatus[(attackEntity as Player).playerID];
            }
        }

        // Announce the take damage enter event which allows for modifications to the current attack info to take place
        AnnounceTakeDamageEnter(currentAtkInfo, attackEntity);

        // A guarded hit skips the whole damage pipeline, so its damage stays as given and only the
        // guard text and sound are shown.
        if (!guardNextAtk)
        {
            // Apply modifiers
            currentAtkInfo.hitStunDurationModifier *= hitStunModifierStat.CurrentValue;
            currentAtkInfo.knockbackVector *= knockbackModifierStat.CurrentValue;
            currentAtkInfo.knockbackMultiplier *= knockbackModifierStat.CurrentValue;

            // This is recorded before any reductions, so a hit that started with positive damage
            // never falls to 0 after armour, elements or the cap.
            minDmgRequired = currentAtkInfo.damage > 0;

            // Only run critical check if crit has not been precalculated and attack isn't status/invulnerable
            if (!critPreCalculated && !invulnerable && !currentAtkInfo.isStatusEffect && UnityEngine.Random.value < currentAtkInfo.critHitChance)
            {
                // Handle crit evade (pvp)
                if (evadeCrit)
                {
                    return false;
                }

                if (Attack.globalCritEventHandlers != null)
                {
                    Attack.globalCritEventHandlers(currentAtkInfo, currentAtkInfo.entity, entityScript);
                }

                currentAtkInfo.isCritical = true;
                // The crit is floored and the global modifier is then ceiled. Example: 15 damage
                // with critDmgModifier 1.5 gives 22, and a modifier of 1.1 then gives 25.
                currentAtkInfo.damage = Mathf.FloorToInt(currentAtkInfo.critDmgModifier * currentAtkInfo.damage);
            }

            currentAtkInfo.damage = Mathf.CeilToInt(currentAtkInfo.damage * globalDamageTakenModifier);

            // We announce here to allow for direct damage modifications that are not shield specific.
            AnnouncePreShieldEvent(currentAtkInfo, attackEntity);

            // calculate damage after defensive effects
            currentDmgVal = currentAtkInfo.damage;
            preCalcDmgVal = currentAtkInfo.damage;

            attackShielded = false;

            // Check for shield
            if (CurrentShieldValue > 0)
            {
                attackShielded = CurrentShieldValue >= currentDmgVal;
                if (!attackShielded)
                {
                    currentDmgVal -= CurrentShieldValue;
                    // Setting the shield to 0 goes through the property. The setter only plays
                    // audio and raises the gain event for values above 0, so zeroing stays silent.
                    CurrentShieldValue = 0; // This should be announced here, allowing modification to announceevent amount
                }
            }

            if (!attackShielded)
            {
                // Apply elemental damage modifiers first
                currentDmgVal *= GetElementalDamageModifier(currentAtkInfo.elementType);

                if (!currentAtkInfo.isStatusEffect)
                {
                    // Apply defensive modifiers
                    currentDmgVal *= damageTakenStat.CurrentValue;
                    // Armour is clamped to 0..1, so negative armour never amplifies damage and
                    // armour at or above 1 removes all of it before the minimum-damage floor.
                    currentDmgVal *= 1.0f - Mathf.Clamp01(armorStat.CurrentValue);
                }

                if (elemModDict.ContainsKey(currentAtkInfo.elementType))
                {
                    currentDmgVal *= elemModDict[currentAtkInfo.elementType].CurrentValue;
                }

                // Apply damage cap
                if (damageCapStat.CurrentValue > 0f)
                {
                    if (currentDmgVal > damageCapStat.CurrentValue)
                    {
                        currentDmgVal = damageCapStat.CurrentValue;
                    }
                }

                if (minDmgRequired)
                {
                    if (currentDmgVal <= 0)
                    {
                        currentDmgVal = 1;
                    }
                }
            }

            if (!currentAtkInfo.isStatusEffect)
            {
                // A PvP override sets the damage taken to the stat value itself and bypasses every
                // reduction, though it only applies to hits that started above zero. The dodge
                // parry override instead restores the damage from before the shield.
                if (damageTakenStat.HasOverrideMod && minDmgRequired)
                {
                    // Calculate damage overrule for PvP
                    currentDmgVal = damageTakenStat.CurrentValue;
                }
                else if (currentAtkInfo.isDamageOverride)
                {
                    // Calculate damage overrule for Dodge Parry
                    currentDmgVal = currentAtkInfo.damage;
                }
            }

            // From here damage is an integer ceiling, so any fractional remainder rounds up.
            currentAtkInfo.damage = Mathf.CeilToInt(currentDmgVal);
        }

        calcShowDamageNumbers = showDamageNumbers;

        if (!currentAtkInfo.showDamageNumber)
        {
            calcShowDamageNumbers = false;
        }

        if (calcShowDamageNumbers)
        {
            if (invulnerable)
            {
                dmgTextStr = showInvulnerableMsg ? TextManager.GetUIText("combat-guard") : string.Empty;
                borderColor = OverheadNumber.defaultBorderColor;
                textColor = Color.gray;
                textSizeScale = 0.5f;

                currentAtkInfo.isCritical = false;
            }
            else if (guardNextAtk)
            {
                dmgTextStr = TextManager.GetUIText("combat-guard");
                borderColor = OverheadNumber.defaultBorderColor;
                textColor = Color.white;
                textSizeScale = 0.5f;

                currentAtkInfo.isCritical = false;
            }
            else
            {
                dmgTextStr = currentAtkInfo.damage.ToString();
                borderColor = attackShielded ? shieldedColor : OverheadNumber.defaultBorderColor;
                textColor = attackShielded || playerEntity == null ? Color.white : playerHurtColor;
                // The number size scales with the share of max health removed, so for example 20
                // damage on 100 max health gives a size of 1. Crits are boosted by their crit
                // multiplier on top of that.
                textSizeScale = 5f * currentAtkInfo.damage / healthStat.ModifiedValue * (currentAtkInfo.isCritical ? currentAtkInfo.critDmgModifier : 1f);

                // Damage is compared with the value from before the shield and the modifiers, to
                // choose the boosted or reduced colour and icon.
                if (currentAtkInfo.damage > preCalcDmgVal)
                {
                    dmgTextStr = dmgTextStr;
                    textColor = boostedDmgColor;
                    textSizeScale *= 1.1f;

                    overHeadIcon = OverheadNumberIcon.DamageUp;
                }
                else if (currentAtkInfo.damage < preCalcDmgVal)
                {
                    dmgTextStr = dmgTextStr;
                    textColor = reducedDmgColor;
                    textSizeScale *= 0.9f;

                    overHeadIcon = OverheadNumberIcon.DamageDown;
                }
                else
                {
                    overHeadIcon = OverheadNumberIcon.None;
                }
            }

            OverheadNumberPool.DisplayOverheadNumber(dmgTextStr, currentAtkInfo.attackerPosition, textColor, borderColor, currentPosition, currentTransform, textSizeScale, currentAtkInfo.isCritical, overHeadIcon);
        }

        // Determine attack graphics effect
        if (passThroughAttack)
        {
            currentAtkInfo.showDamageEffect = false;
        }

        if (currentAtkInfo.showDamageEffect)
        {
            impactAudioID = "ImpactPhysicalLight";

            if (guardNextAtk)
            {
                impactAudioID = "ImpactGuard";
            } else if (attackShielded)
            {
                impactAudioID = "ImpactShield";
            } else
            {
                switch (currentAtkInfo.subElementType)
                {
                    case ElementType.Chaos:
                        impactAudioID = "ImpactChaos";
                        break;
                    case ElementType.Fire:
                        impactAudioID = "ImpactFire";
                        break;
                    case ElementType.Air:
                        impactAudioID = "ImpactAir";
                        break;
                    case ElementType.Earth:
                        impactAudioID = "ImpactEarth";
                        break;
                    case ElementType.Lightning:
                        impactAudioID = "ImpactLightning";
                        if (!currentAtkInfo.isStatusEffect)
                        {
                            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, currentPosition);
                        }
                        break;
                    case ElementType.Water:
                        impactAudioID = "ImpactWater";
                        var waterHitEffect = PoolManager.GetPoolItem<WaterHitEffect>();
                        Vector3 pos = currentPosition;
                        Vector2 dir = currentAtkInfo.attackerPosition - currentPosition;
                        Vector3? rotationVector = Globals.GetRotationVector(dir.normalized);
                        waterHitEffect.EmitSingle(1, pos, null, rotationVector);
                        break;
                    case ElementType.Ice:
                        impactAudioID = "ImpactIce";
                        break;
                    case ElementType.Poison:
                        impactAudioID = "ImpactPoison";
                        break;
                    default:
                        break;
                }
            }

            SoundManager.PlayWithDistAndSPR(impactAudioID, currentPosition);

            if (currentAtkInfo.isCritical)
            {
                SoundManager.PlayWithDistAndSPR("ImpactPhysicalHeavy", currentPosition);
            }

            if (!guardNextAtk)
            {
                if (showHitSpark)
                {
                    // The spark size steps up at 25 and at 50 damage.
                    PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(currentAtkInfo.damage > 49 ? HitSparkType.Large : currentAtkInfo.damage > 24 ? HitSparkType.Medium : HitSparkType.Small, currentAtkInfo.attackerPosition, currentPosition, playerEntity == null ? null : playerHitSparkPSysOverride);
                }

                if (!attackShielded && flashRedOnHit)
                {
                    StartCoroutine(FlashRed());

                    if (playerEntity != null)
                    {
                        // The flash strength comes from the damage share times 5.5, clamped to
                        // 0.525..1 and then inverted. Any hit of at least about 18% of max health
                        // gives the minimum value, 0.
                        CameraController.cameraHurtEffect.FlashRed(playerEntity.playerID, 1f - Mathf.Clamp((currentAtkInfo.damage / healthStat.ModifiedValue) * 5.5f, 0.525f, 1f));
                    }
                }
            }
        }

        // Announce the take damage event which allows for effects that trigger when an attack actually hits the entity
        AnnounceTakeDamageEvent(currentAtkInfo, attackEntity);

        // lastAttack is set even for invulnerable, guarded and shielded hits. CheckFreezeChance
        // reads its freezeChance.
        lastAttack = currentAtkInfo;

        // Handle invulnerability when attack connects (pvp)
        if (invulnerable)
        {
            return false;
        }

        // We need to deal with guard here since it needs to be announced before actual health damage taken
        if (guardNextAtk)
        {
            // The guard is used up by a single hit.
            guardNextAtk = false;
            AnnounceGuardEvent(currentAtkInfo);
            return false;
        }

        // We need to handle the shield take damage here as well
        if (attackShielded)
        {
            // The shield check above guarantees that the shield covers this damage, so the shield
            // never goes negative here.
            CurrentShieldValue -= currentAtkInfo.damage;

            // Announce attack shielded
            if (currentAtkInfo.canHitStun)
            {
                AnnounceShieldEvent(currentAtkInfo);
            }

            return false;
        }

        // Make sure entity doesn't heal from dealing damage they cannot actually deal
        if (CurrentHealthValue < currentAtkInfo.damage)
        {
            currentAtkInfo.damage = CurrentHealthValue;
        }

        // Combat
        CurrentHealthValue -= currentAtkInfo.damage;
        // With deathProof set, a lethal hit leaves 1 health, so the death branch below never
        // triggers.
        if (CurrentHealthValue <= 0 && deathProof.CurrentValue)
        {
            CurrentHealthValue = 1;
        }

        AnnounceTakeDamageActual(currentAtkInfo, attackEntity);

        HandleOverdriveProgress(currentAtkInfo);

        // Check for player stats
        if (!ignorePlayerEndStats)
        {
            if (enemyEntity != null && attackEntity != null && attackEntity is Player)
            {
                (attackEntity as Player).stats.ModifyValue(currentAtkInfo.skillID.Contains("Basic") ? PlayerEndStats.Stat.Basic : PlayerEndStats.Stat.Spell, currentAtkInfo.damage);
            }
            else if (playerEntity != null && currentAtkInfo.skillCategory.Contains("Enemy"))
            {
                playerEntity.stats.ModifyValue(PlayerEndStats.Stat.Taken, currentAtkInfo.damage);
            }
        }

        // Ensure FSM is not null and that the entity's health has not reached 0
        if (entityScript != null && parentFSM != null)
        {
            if ((CurrentHealthValue <= 0) && parentFSM.HasState("Dead"))
            {
                // A state change into Dead is queued, and the function returns true only on this
                // path. Every other path returns false.
                parentFSM.QueueChangeState("Dead");
                AnnounceDeathEvent(entityScript);
                return true;
            }

            if (faceHurtDirection)
            {
                if (currentAtkInfo.canHitStun && currentAtkInfo.showDamageEffect)
                {
                    SetHurtDirection(currentAtkInfo);
                }
            }

            statusElementType = ElementType.Neutral;

            if (entityScript.dotManager != null)
            {
                entityElement = entityScript.element;

                // Switch from main element in case when main element priority is matched status effect
                switch (currentAtkInfo.elementType)
                {
                    case ElementType.Chaos:
                        HandleChaosStatusEffect(currentAtkInfo, attackEntity);
                        break;
                    case ElementType.Fire:
                        if (HandleFireStatusEffect(currentAtkInfo, attackEntity)) statusElementType = ElementType.Fire;
                        break;
                    case ElementType.Air:
                        if (HandleAirStatusEffect(currentAtkInfo, attackEntity)) statusElementType = ElementType.Air;
                        break;
                    case ElementType.Earth:
                        if (HandleEarthStatusEffect(currentAtkInfo, attackEntity)) statusElementType = ElementType.Earth;
                        break;
                    case ElementType.Lightning:
                        if (HandleLightningStatusEffect(currentAtkInfo, attackEntity)) statusElementType = ElementType.Lightning;
                        break;
                    case ElementType.Water:
                        // Water compares against the previous hit (lastAttackEnd) to handle
                        // repeated freezes. That value is updated only after status handling.
                        if (HandleWaterStatusEffect(currentAtkInfo, lastAttackEnd)) statusElementType = ElementType.Water;
                        break;
                    default:
                        break;
                }

                // When a freeze lands, all secondary statuses and root are skipped. The other
                // checks run in fixed priority order and stop at the first success, so at most one
                // secondary status is applied per hit.
                if (statusElementType != ElementType.Water) // we make an exception for Freeze
                {
                    // Process non-main element status effects since only one status effect can ever occur
                    if (currentAtkInfo.elementType != ElementType.Water && HandleWaterStatusEffect(currentAtkInfo, lastAttackEnd))
                    {
                        statusElementType = ElementType.Water;
                    } else if (currentAtkInfo.elementType != ElementType.Lightning && HandleLightningStatusEffect(currentAtkInfo, attackEntity))
                    {
                        statusElementType = ElementType.Lightning;
                    } else if (currentAtkInfo.elementType != ElementType.Fire && HandleFireStatusEffect(currentAtkInfo, attackEntity))
                    {
                        statusElementType = ElementType.Fire;
                    } else if (currentAtkInfo.elementType != ElementType.Earth && HandleEarthStatusEffect(currentAtkInfo, attackEntity))
                    {
                        statusElementType = ElementType.Earth;
                    } else if (currentAtkInfo.elementType != ElementType.Air && HandleAirStatusEffect(currentAtkInfo, attackEntity))
                    {
                        statusElementType = ElementType.Air;
                    }

                    // Display elemental status effect in UI
                    if (statusElementType != ElementType.Neutral && statusElementType != currentAtkInfo.elementType)
                    {
                        ElementalStatusEffect status = Instantiate(ElementalStatusEffect.Prefab, entityScript.hurtBoxTransform.position, Quaternion.identity).GetComponent<ElementalStatusEffect>();
                        status.followTrans = entityScript.hurtBoxTransform;
                        status.element = statusElementType;
                    }

                    HandleRootStatusEffect(currentAtkInfo, attackEntity);
                }

                if (statusElementType != ElementType.Neutral)
                {
                    if (globalDoTEventHandlers != null)
                    {
                        globalDoTEventHandlers(currentAtkInfo, statusElementType, attackEntity, entityScript);
                    }
                }
            }

            lastAttackEnd = currentAtkInfo;

            // Cancel status effects that cannot stack with Water first
            if (statusElementType == ElementType.Water)
            {
                return false;
            }

            if (!IgnoreHurtState && currentAtkInfo.canHitStun && parentFSM.HasState("Hurt") && !parentFSM.currentStateName.Contains("Fall"))
            {
                if (!ignoreHitStunDurationModifier)
                {
                    entityScript.hitStunDurationModifier = currentAtkInfo.hitStunDurationModifier;
                }

                parentFSM.ChangeState("Hurt");
                return false;
            } else if (parentFSM.currentStateName.Contains("Frozen"))
            {
                parentFSM.QueueChangeState(parentFSM.defaultStateName);
                return false;
            }
        }

        return false;
    }

    public void AnnounceEvadeEvent()
    {
        if (evadeEventHandlers != null)
        {
            evadeEventHandlers();
        }
    }

    public void AnnounceGuardEvent(AttackInfo givenAtkInfo)
    {
        if (guardEventHandlers != null)
        {
            guardEventHandlers(givenAtkInfo);
        }
    }

    public void AnnouncePreShieldEvent(AttackInfo givenAtkInfo, Entity attackEntity = null)
    {
        if (preShieldEventHandlers != null)
        {
            preShieldEventHandlers(givenAtkInfo, attackEntity);
        }
    }

    public void AnnounceShieldEvent(AttackInfo givenAtkInfo)
    {
        if (shieldEventHandlers != null)
        {
            shieldEventHandlers(givenAtkInfo, givenAtkInfo.damage);
        }
    }

    // When attack hits barrier and damage has not been calculated yet
    public void AnnounceTakeDamageEnter(AttackInfo givenAtkInfo, Entity attackEntity)
    {
        if (takeDamageEnterHandlers != null)
        {
            takeDamageEnterHandlers(givenAtkInfo, attackEntity);
        }

        if (takeDamageEnterHandlersWithHurtEntity != null)
        {
            takeDamageEnterHandlersWithHurtEntity(givenAtkInfo, attackEntity, entityScript);
        }

        if (globalTakeDamageEnterHandlers != null)
            globalTakeDamageEnterHandlers(givenAtkInfo, attackEntity, entityScript);
    }

    // When attack hits healthbox & after damage calc, before actually defended by damage
    public void AnnounceTakeDamageEvent(AttackInfo givenAtkInfo, Entity attackEntity)
    {
        if (takeDamageEventHandlers != null)
        {
            takeDamageEventHandlers(givenAtkInfo, attackEntity);
        }
    }

    // When attack hits healthbox and actually hits defense period.
    // Goes through barrier when done then goes through healthbox if can't block.
    public void AnnounceTakeDamageActual(AttackInfo givenAtkInfo, Entity attackEntity)
    {
        if (takeDamageActualHandlers != null)
        {
            takeDamageActualHandlers(givenAtkInfo, attackEntity);
        }

       if (globalTakeDamageActualHandlers != null)
        {
            globalTakeDamageActualHandlers(givenAtkInfo, attackEntity, entityScript);
        }
    }

    public void AnnounceDeathEvent(Entity entity)
    {
        if (deathEventHandlers != null)
        {
            deathEventHandlers(entity);
        }
    }

    /// <summary>
    /// Returns 1 + step * 0.1: same element 0.8, attacker wins on the wheel 1.2, defender wins 0.9,
    /// otherwise 1. Neutral attacks and entities without an entity script get 1.
    /// </summary>
    public virtual float GetElementalDamageModifier(ElementType damageType)
    {
        if (damageType == ElementType.Neutral)
        {
            return 1f;
        }
        eleDmgModVal = 0;

        if (entityScript != null)
        {
            tempEleType = entityScript.element;

            if (tempEleType == damageType)
            {
                // Reduced damage when defending element type hit.
                eleDmgModVal = -2;
            } else
            {
                // Each entry maps a defender element to the element that beats it. For example,
                // Fire maps to Water, so Water hitting Fire gets the bonus.
                if (eleWheelDict.ContainsKey(tempEleType) && eleWheelDict[tempEleType] == damageType)  // damage element wins
                {
                    eleDmgModVal = 2;
                } else if (eleWheelDict.ContainsKey(damageType) && eleWheelDict[damageType] == tempEleType)  // defending element wins 
                {
                    eleDmgModVal = -1;
                }
            }
        }

        return 1f + eleDmgModVal * baseEleBoostValue;
    }

    // Use odProgMultiplier to accumulate different rates of overdrive, e.g. skill increase (Doctor's REVIVE), overdrive increase (Bombie Vargas's consumable)
    public void HandleOverdriveProgress(AttackInfo givenInfo)
    {
        // Used by DoctorPlacebo.cs
        if (handleOverdriveEvent != null)
        {
            handleOverdriveEvent(this, givenInfo);
        }

        // forceOverdriveGain lets exactly one hit through while overdrive progress is ignored,
        // then it resets.
        if (ignoreOverdriveProgress)
        {
            if (forceOverdriveGain)
            {
                forceOverdriveGain = false;
            } else
            {
                return;
            }
        }

        // Only hits dealt by a player build overdrive. Ultimate attacks never feed the meter they
        // come from.
        if (givenInfo.isUltimate || givenInfo.entity == null || !(givenInfo.entity is Player))
        {
            // Player overdrive, ignore enemy overdrive.
            return;
        }

        if ((givenInfo.entity as Player).overdriveReady)
        {
            return;
        }

        // An earlier hit from the same attack object with the same attack key gives no overdrive
        // when the attack is flagged odSingleIncrease or carries the same timestamp, so the
        // projectiles of one volley count once. A different key or a later timestamp overwrites
        // the entry and counts again.
        if (atkObjIDDict.ContainsKey(givenInfo.atkObjID) && atkObjIDDict[givenInfo.atkObjID].First == givenInfo.attackInfoKey)
        {
            if (givenInfo.odSingleIncrease || atkObjIDDict[givenInfo.atkObjID].Second == givenInfo.time)
            {
                return;
            }
        }

        // Entries are keyed by attack object ID and are only ever overwritten, never removed, so
        // the dictionary grows with each distinct attack object seen during play.
        atkObjIDDict[givenInfo.atkObjID] = new Tuple<string, float>(givenInfo.attackInfoKey, givenInfo.time);

        tempODIncAmount = 0f;
        if (enemyEntity != null) // human vs. enemy
        {
            // Example: a 40 damage hit with odProgMultiplier 1 adds 0.25 * 40 * 1 = 10 overdrive.
            // Because each projectile can count, multihit attacks scale this linearly.
            tempODIncAmount = constODPMultiplier * givenInfo.damage * givenInfo.odProgMultiplier;
        }
        else if (destructibleEntity != null) // human vs. destructible
        {
            // Destructibles give a flat 3 per counted hit, times the multiplier, whatever the
            // damage.
            tempODIncAmount = 3f * givenInfo.odProgMultiplier;
        } else if (playerEntity != null) // human vs. human
        {
            tempODIncAmount = constODPMultiplier * givenInfo.damage * givenInfo.odProgMultiplier * PvpController.pvpOverdriveIncrementModifier;
        }

        // A zero amount means the hurt entity is not an enemy, destructible or player, or the
        // damage or multiplier was zero, so the setter is never touched.
        if (tempODIncAmount == 0f) return;

        (givenInfo.entity as Player).OverdriveProgress += tempODIncAmount;
    }

    public bool HandleChaosStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
    {
        // Chaos element doesn't trigger reactionary element so we return early
        if (givenInfo.chaosChance > 0f)
        {
            if (givenInfo.chaosChance > UnityEngine.Random.value)
            {
                entityScript.dotManager.AddDot(new ChaosDotEffect(givenInfo.skillCategory, givenInfo.chaosLevel, entityScript, atkEnt));
                return true;
            }
        }

        return false;
    }

    public bool HandleFireStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
    {
        if (ignoreBurn.CurrentValue || entityElement == ElementType.Fire)
        {
            return false;
        }

        if (givenInfo.burnChance > 0f)
        {
            // The chance is scaled by the status resistance for that element (default 1). Entities
            // of the matching element are immune.
            if (givenInfo.burnChance * statusResDict[ElementType.Fire].CurrentValue > UnityEngine.Random.value)
            {
                entityScript.dotManager.AddDot(new BurnDoTEffect(givenInfo.skillCategory, givenInfo.burnLevel, entityScript, atkEnt));
                return true;
            }
        }

        return false;
    }

    public bool HandleAirStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
    {
        if (ignoreSlow.CurrentValue || entityElement == ElementType.Air)
        {
            return false;
        }

        if (givenInfo.slowChance > 0f)
        {
            if (givenInfo.slowChance * statusResDict[ElementType.Air].CurrentValue > UnityEngine.Random.value)
            {
                entityScript.dotManager.AddDot(new SlowDotEffect(givenInfo.skillCategory, givenInfo.slowLevel, entityScript, atkEnt));
                return true;
            }
        }
        
        return false;
    }

    public bool HandleEarthStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
    {
        if (ignorePoison.CurrentValue || entityElement == ElementType.Earth)
        {
            return false;
        }

        if (givenInfo.poisonChance > 0f)
        {
            if (givenInfo.poisonChance * statusResDict[ElementType.Earth].CurrentValue > UnityEngine.Random.value)
            {
                entityScript.dotManager.AddDot(new PoisonDotEffect(givenInfo.skillCategory, givenInfo.poisonLevel, entityScript, atkEnt));
                return true;
            }                     
        }

        return false;
    }

    public bool HandleLightningStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
    {
        if (ignoreShock.CurrentValue || entityElement == ElementType.Lightning)
        {
            return false;
        }

        if (givenInfo.shockChance > 0f)
        {
            if (givenInfo.shockChance * statusResDict[ElementType.Lightning].CurrentValue > UnityEngine.Random.value)
            {
                entityScript.dotManager.AddDot(new ShockDotEffect(givenInfo.skillCategory, givenInfo.shockLevel, entityScript, atkEnt));
                return true;
            }
        }

        return false;
    }

    public bool HandleWaterStatusEffect(AttackInfo givenInfo, AttackInfo prevAtk)
    {
        if (CheckFreezeChance(givenInfo, prevAtk))
        {
            parentFSM.QueueChangeState("Frozen");

            return true;
        }

        return false;
    }

    public bool HandleRootStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
    {
        if (!ignoreGrab)
        {
            if (givenInfo.rootChance > 0f)
            {
                // Root uses the Earth resistance entry.
                if (givenInfo.rootChance * statusResDict[ElementType.Earth].CurrentValue  > UnityEngine.Random.value)
                {
                    entityScript.dotManager.AddDot(new RootDotEffect(givenInfo.skillCategory, "RootStatus", givenInfo.skillLevel, entityScript, atkEnt, true, givenInfo.rootDuration));
                    return true;
                }
            }
        }
        return false;
    }

    public bool CheckFreezeChance(AttackInfo curAtk, AttackInfo lastAtk)
    {
        // The base chance comes from lastAttack, which holds the previous hit when this runs from
        // TakeDamage, not from curAtk.
        if (ignoreFreeze.CurrentValue || lastAttack.freezeChance <= 0f || !parentFSM.HasState("Frozen") || entityElement == ElementType.Water)
        {
            return false;
        }

        if (enemyEntity != null)
        {
            if (parentFSM.currentStateName.Contains("Frozen"))
            {
                // A frozen enemy hit again by the same attack key stays frozen with certainty,
                // except by a level 1 basic skill, which never refreezes.
                if (curAtk.freezeChance > 0f && lastAtk != null && curAtk.attackInfoKey == lastAtk.attackInfoKey)
                {
                    return !(curAtk.skillID.Contains("Basic") && curAtk.skillLevel == 1);
                }
            }
        }

        return UnityEngine.Random.value < lastAttack.freezeChance * statusResDict[ElementType.Water].CurrentValue;
    }

    // Called within TakeDamage
    public void SetHurtDirection(AttackInfo givenAtkInfo)
    {
        if (entityScript == null) return;

        entityScript.FaceTarget(givenAtkInfo.attackerPosition, entityScript.multiAnimHurt ? 4 : 2); // hurt/dead animations have extra animation states!
    }

    // For enemies as well.
    public void RestoreHealth(int restoredHealth, bool showDisplayText = true, bool playSound = true, bool fullyRestoreHealth = false, bool useHealEnterEvent = true)
    {
        // fullyRestoreHealth ignores the heal modifier and heals the exact amount missing, and
        // such heals can never crit.
        healRestoreAmount = Mathf.CeilToInt(fullyRestoreHealth ? healthStat.ModifiedValue - CurrentHealthValue : healModifierStat.CurrentValue * restoredHealth);
        isCriticalHeal = !fullyRestoreHealth && UnityEngine.Random.value < critHealModStat.CurrentValue;

        if (isCriticalHeal)
        {
            // A critical heal doubles the amount before handlers run, so handlers see the doubled
            // value.
            healRestoreAmount *= 2;
        }

        // Provides a way for healing amount to be changed before it is applied
        if (useHealEnterEvent)
        {
            if (healEnterEventHandlers != null)
            {
                healEnterEventHandlers(ref healRestoreAmount);
            }
        }

        // amount beyond maximum health
        calcOverHeal = Mathf.Max(0, Mathf.CeilToInt((CurrentHealthValue + healRestoreAmount) - healthStat.ModifiedValue));
        CurrentHealthValue += healRestoreAmount;

        if (healEventHandlers != null)
        {
            healEventHandlers(healRestoreAmount, calcOverHeal);
        }

        // Handlers are told about zero or negative amounts, but text and sound are suppressed for
        // them.
        if (healRestoreAmount <= 0)
        {
            return;
        }

        if (showDisplayText)
        {
            string text = healRestoreAmount.ToString();
            Vector2 attackerPosition = entityScript.hurtBoxTransform.position;
            Color textColor = healColor;
            Color borderColor = OverheadNumber.defaultBorderColor;
            Vector3 worldPosition = entityScript.hurtBoxTransform.position;
            Transform parentTransform = entityScript.hurtBoxTransform;
            bool isLarger = isCriticalHeal;
            float scale = isCriticalHeal ? 2f : 1f;
            CritType critType = isCriticalHeal ? CritType.Heal : CritType.Default;

            OverheadNumberPool.DisplayOverheadNumber(text, attackerPosition, textColor, borderColor, worldPosition, parentTransform, scale, isLarger, OverheadNumberIcon.None, critType);
        }
        if (playSound && !LoadingScreen.loading)
        {
            string heal = "Heal";
            float pitch = isCriticalHeal ? 1.25f : 1f;
            SoundManager.PlayAudio(heal, pitch: pitch);

            if (calcOverHeal < healRestoreAmount && HealthPercentage >= 1f)
            {
                SoundManager.PlayAudio("FullHealth");
            }
        }
    }

    // For enemies as well.
    public void SetInvulnerabilityDuration(float duration, bool showMsg = true)
    {
        StartCoroutine(SetInvulnerable(duration, showMsg));
    }

    public void StopInvulnerabilityCoroutine()
    {
        ChaosStopwatch.Stop(invulnerabilityStopwatchID);
    }

    // For enemies as well.
    private IEnumerator SetInvulnerable(float duration, bool showMsg)
    {
        // A second call while the timer is running only refreshes its duration. It does not stack
        // or reset the saved original flags.
        if (invulnerableCoroutineActive)
        {
            ChaosStopwatch.Refresh(invulnerabilityStopwatchID, duration);
            yield break;
        }
        invulnerableCoroutineActive = true;

        bool originalInvulStatus = invulnerable;
        bool originalInvulMsgStatus = showInvulnerableMsg;

        invulnerable = true;
        showInvulnerableMsg = showMsg;

        invulnerabilityStopwatchID = ChaosStopwatch.Begin(duration);

        while (!ChaosStopwatch.Check(invulnerabilityStopwatchID))
        {
            yield return null;
        }

        // The flags are restored to the values from before the coroutine, so an entity that was
        // already invulnerable stays invulnerable.
        invulnerable = originalInvulStatus;
        showInvulnerableMsg = originalInvulMsgStatus;
        invulnerableCoroutineActive = false;
    }

    public IEnumerator FlashRed()
    {
        if (entitySprites.Count == 0)
        {
            yield break;
        }

        for (int i = 0; i < entitySprites.Count; i++)
        {
            if (entitySprites[i] == null) continue;

            if (entitySprites[i].name.Contains("Player"))
            {
                entitySprites[i].material.SetVector("_FlashColor", new Vector4(0.6f, 0.1f, 0.1f, 1f));
            }
            entitySprites[i].material.SetFloat("_FlashAmount", 1f);
        }

        yield return waitForFlashDelay;

        for (int i = 0; i < entitySprites.Count; i++)
        {
            if (entitySprites[i] == null) continue;

            entitySprites[i].material.SetFloat("_FlashAmount", 0f);
        }

        // Destroyed sprites are pruned once the flash has run.
        entitySprites = entitySprites.Where(y => y != null).ToList();
    }

    // For EVE(hp) dog's Pac Pac Peel (heal 50% hp over 10s)
    // Use UseSkill.OverTimeRegenAmount(int num) to calculate healAmount
    public IEnumerator RegenHealth(float healAmount, float regenRate = 20f, float timePerTick = 0.2f, float initialHealAmount = 0f)
    {
        float totalRegenAmount = healAmount;
        // Example: a rate of 20 over ticks of 0.2 gives 4 per tick. A non-integer value such as
        // 2.5 alternates 3 and 2 to keep the average.
        float healthPerTick = regenRate * timePerTick;
        bool healthPerTickIsInt = true;
        bool roundedUp = true;
        // With no initial heal, the ID stays -1. The first tick then depends on how
        // ChaosStopwatch.Check treats that ID.
        int tickStopwatchID = -1;

        if (initialHealAmount > 0f)
        {
            RestoreHealth((int)initialHealAmount, true, true, false, true);
            tickStopwatchID = ChaosStopwatch.Begin(timePerTick);
        }

        if (healthPerTick != Mathf.Ceil(healthPerTick))
        {
            healthPerTickIsInt = false;
        }

        while (totalRegenAmount > 0f)
        {
            // Regen stops for good at full health or at death, and is not resumed if health later
            // drops.
            if ((CurrentHealthValue >= healthStat.ModifiedValue) || CurrentHealthValue <= 0)
            {
                totalRegenAmount = 0f;
                yield break;
            }

            if (ChaosStopwatch.Check(tickStopwatchID))
            {
                tickStopwatchID = ChaosStopwatch.Begin(timePerTick);
                if (!healthPerTickIsInt)
                {
                    int roundedHealPerTick;
                    if (roundedUp)
                    {
                        roundedHealPerTick = Mathf.CeilToInt(healthPerTick);
                        roundedUp = false;
                    }
                    else
                    {
                        roundedHealPerTick = Mathf.FloorToInt(healthPerTick);
                        roundedUp = true;
                    }

                    // The final rounded tick is clipped to whatever remains. Integer ticks are not
                    // clipped and may overshoot the total.
                    if (roundedHealPerTick > totalRegenAmount)
                    {
                        roundedHealPerTick = (int)totalRegenAmount;
                    }

                    RestoreHealth(roundedHealPerTick, true, true, false, true);
                    totalRegenAmount -= roundedHealPerTick;
                }
                else
                {
                    RestoreHealth((int)healthPerTick, true, true, false, true);
                    totalRegenAmount -= healthPerTick;
                }
            }

            yield return null;
        }
    }

    public void ToggleIgnoreHurt(BoolVarStatMod givenMod, bool givenStatus = true)
    {
        ignoreHurtVarStat.Modify(givenMod, givenStatus);
        // Facing the hurt direction is tied to the resolved ignore-hurt state after each toggle.
        faceHurtDirection = !ignoreHurtVarStat.CurrentValue;
    }
}
