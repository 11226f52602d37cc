using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ward pulses its attack collider once every pulseInterval, and each entity it hits takes an
/// elemental weakness DOT. When isEmpowered, it also adds the weakness taken from
/// addedWeakenessDict.
/// </summary>
public class Ward : MonoBehaviour // This is the script for the Ward, that is used on both Wards and the Empowered Wards.
{
    public int startingHealth = 50;
    public float duration = 10f;
    protected Vector2 spawnPosition;
    protected float pulseInterval = 1f;
    protected float dotDuration = 1.25f;
    protected Animator anim;
    [HideInInspector]
    public Attack attack;
    protected CircleCollider2D attackCollider;
    protected AttackInfo attackInfo;
    protected Health health;
    protected int pulseStopwatchID = -1;
    protected int pulseCount;
    protected bool pulseCompleted;
    protected bool destroyQueued;
    protected HealthBar healthBar;
    protected CastBar durationBar;
    protected GameObject hurtBoxObj;
    protected GameObject floorContactObj;

    protected ElementType element = ElementType.Neutral;
    protected float eleDmgBoost = 0.2f;
    protected int durationStopwatchID = -1;

    // AOE Coloring Used for When Empowered
    protected SpriteRenderer aoeSprite;
    protected static readonly Color aoeMinColor = new Color(1f, 1f, 1f, 0.05f);
    protected static readonly Color aoeMaxColor = new Color(1f, 1f, 1f, 0.2f);

    // Used to add the weakness, so when element is fire, weaken water.
    static readonly Dictionary<ElementType, ElementType> addedWeakenessDict = new Dictionary<ElementType, ElementType>()
    {
        {ElementType.Fire, ElementType.Water},
        {ElementType.Air, ElementType.Fire},
        {ElementType.Earth, ElementType.Air},
        {ElementType.Lightning, ElementType.Earth},
        {ElementType.Water, ElementType.Lightning}
    };
    public bool isEmpowered;

    public virtual void Awake()
    {
        // Get needed components. Ward is on the base, the Attack, and the spriteRenderer are on the child
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<CircleCollider2D>();
        // Removing the handler before adding it keeps the subscription single even if Awake runs
        // more than once on the same Attack.
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;

        // Gets Relevant Ward Components.
        anim = GetComponent<Animator>();
        health = GetComponent<Health>();
        hurtBoxObj = transform.Find("AllyHurtBox").gameObject;
        floorContactObj = transform.Find("AllyFloorContact").gameObject;
        aoeSprite = transform.Find("AoESprite").GetComponent<SpriteRenderer>();
    }
    public virtual void Start()
    {
        // get Ward Location for Frozen Surface Purposes
        spawnPosition = transform.position;
        // The element comes from the attack's info, so the value a subclass sets in Awake is
        // replaced here unless the subclass sets it again afterwards.
        attackInfo = attack.atkInfo;
        element = attackInfo.elementType;

        // Sets Repeated Tick Attack Script Variables
        pulseCount = Mathf.CeilToInt(duration / pulseInterval) + 1; // + 1 is for the InitialTick Tick.
        pulseStopwatchID = ChaosStopwatch.Begin(0f, true, pulseInterval, pulseCount);
        durationStopwatchID = ChaosStopwatch.Begin(pulseInterval * pulseCount);

        // Health Bar Code.
        health.healthStat.SetInitialBaseValue(startingHealth);
        if (SummonedEntity.useHealthOverride) { health.healthStat.AddMod(SummonedEntity.healthOverrideMod); }
        healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab);
        healthBar.parentTrans = transform;
        healthBar.parentHealth = health;
        healthBar.SetBarDimensions(0.46f, 0.54f, 0.45f, 0.46f);

        // Set Duration Bar
        durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab);
        durationBar.parentTrans = transform;
        durationBar.SetBarDimensions(0.46f, 0.54f, 0.44f, 0.45f);
        durationBar.StartCast(durationStopwatchID, false);

        // When Empowered, the AOE is shown at full scale and the attack radius is enlarged.
        if (isEmpowered)
        {
            aoeSprite.transform.localScale = Vector3.one;
            attackCollider.radius = 4f;
        }

        // The collider starts enabled, so the first frame already counts as a hurt frame before
        // the first Ready interval.
        attackCollider.enabled = true; // start hurtFrame with it already on.
    }

    public virtual void FixedUpdate()
    {
        // If it's already gone, return.
        if (destroyQueued) { return; }
        
        // Check if the Ward has died, sets destroyQueued to True.
        if (health.healthStat.CurrentValue <= 0f)
        {
            DestroyWard();
            return;
        }

        // Ward colour stuff for when using the Empowered Ward
        aoeSprite.color = Color.Lerp(aoeMinColor, aoeMaxColor, Mathf.PingPong(ChaosStopwatch.GetRemainingTime(durationStopwatchID), 1f));

        //Run PulseCheck until pulse is completed, and then Run Duration Check Until it Dies.
        if (pulseCompleted)
        {
            // After the last pulse, pulseStopwatchID is reused as a single pulseInterval timer,
            // and the ward is destroyed when it runs out.
            if(ChaosStopwatch.Check(pulseStopwatchID)) { DestroyWard(); }
            return;
        }

        switch (ChaosStopwatch.CheckInterval(pulseStopwatchID))
        {
            case StopwatchState.Running:
                // Between pulses the collider is turned off, so each Ready state gives exactly one
                // brief window where the attack is active.
                attackCollider.enabled = false;
                break;
            case StopwatchState.Ready:
                OnPulseActivate();
                break;
            case StopwatchState.Done:
                pulseCompleted = true;
                pulseStopwatchID = ChaosStopwatch.Begin(pulseInterval);
                break;
        }
    }

    /// <summary>
    /// Destroys the Ward.
    /// </summary>
    public virtual void DestroyWard()
    {
        // If it's attempted to be destroyed already, return.
        if (destroyQueued) { return; }
        // Setting this flag first stops FixedUpdate and any further DestroyWard calls, because the
        // object lives on for one more second so the Dead animation can play.
        destroyQueued = true;

        // Destroy All Extra Stuff First
        if (hurtBoxObj != null) { hurtBoxObj.SetActive(false); }
        if (floorContactObj != null) { floorContactObj.SetActive(false); }
        if (anim != null) {anim.Play("Dead", -1, 0f); }

        // Deactivate HP Bar
        healthBar.SetBarVisible(false);

        // Remove Subscription Events for Attack
        if (attack != null) { attack.entityCollisionEventHandlers -= OnTargetHit; }

        //Destroy Object
        Destroy(gameObject, 1f);

    }

    // When Entering Pulse phase.
    public virtual void OnPulseActivate()
    {
        attackCollider.enabled = true;
    }
    /// <summary>
    /// Ward's AOE has hit a target
    /// </summary>
    /// <param name="givenEntity">The entity Hit</param>
    public virtual void OnTargetHit(Entity givenEntity)
    {
        if (givenEntity == null) { return; }
        if (givenEntity is Destructible || givenEntity.dotManager == null) { return; }

        // Add Elemental Weakness DOT.
        givenEntity.dotManager.AddDot(new ElementalWeaknessDotEffect(givenEntity, element, eleDmgBoost, dotDuration));

        // If it's Empowered, also does the extra Elemental Weakness.
        if (isEmpowered) { givenEntity.dotManager.AddDot(new ElementalWeaknessDotEffect(givenEntity, addedWeakenessDict[element], eleDmgBoost, dotDuration)); }
    }
}
