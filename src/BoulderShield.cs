/*
 * An orbiting rock that circles a parent transform for a limited time, bashes outward when its
 * attack lands and destroys itself after a delay. Awake finds its child components by name. Start
 * hooks OnAttack, begins the orbit and audio stopwatches and adds the object to
 * GameController.allies. FixedUpdate steps the orbit, copies the orbit vector into the attack's
 * knockback and picks a directional sprite. Update calls Reset once the orbit time expires or
 * health reaches zero, and Reset sets destroyQueued so that EndShield starts only once. OnDisable
 * removes the object from the ally list and from a player parent's summons list.
 */
using System.Collections;
using UnityEngine;

public class BoulderShield : MonoBehaviour
{
    private static GameObject prefab;

    public Animator anim;

    public Health health;

    public SpriteRenderer spriteRenderer;

    [HideInInspector]
    public Movement movement;

    [HideInInspector]
    public Attack attack;

    private Vector2 knockbackVector;

    [HideInInspector]
    public Collider2D hurtBoxCollider;

    public int curSpriteIndex;

    protected int calcSpriteIndex;

    public Sprite[] spriteVars;

    public Entity parentEntity;

    public Transform parentTrans;

    private float minOrbitSpeed;
    
    private float orbitSpeedLerpValue;

    public bool disableOrbit;
    
    [HideInInspector]
    public NegateProjectiles negateProjectiles;

    [HideInInspector]
    public SortSpriteLayer spriteSorter;
    
    private int orbitStopwatchID;

    [HideInInspector]
    public float spawnAngle;

    public float maxOrbitTime = 10f;
    
    public float initOrbitSpeed = 4f;
    
    public float destroyDelay = 0.5f;

    public bool playFXOnDestroy = true;

    private int audioStopwatchID;

    public bool audioPlayed;

    public bool destroyQueued;

    private float initOrbitRadius;

    private float extOrbitRadius;

    private ChaosQuickStopwatch bashStopwatch = new ChaosQuickStopwatch(0.5f);

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BoulderShield.prefab"));
        }
    }
    
    private void Awake()
    {
        anim = GetComponent<Animator>();
        health = GetComponent<Health>();
        movement = GetComponent<Movement>();
        // The children BoulderSprite, AttackBox, NegateProjectiles and AllyHurtBox must exist
        // under this transform, or Find returns null and the GetComponent call throws.
        spriteRenderer = transform.Find("BoulderSprite").GetComponent<SpriteRenderer>();
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        negateProjectiles = transform.Find("NegateProjectiles").GetComponent<NegateProjectiles>();
        hurtBoxCollider = transform.Find("AllyHurtBox").GetComponent<Collider2D>();
        spriteSorter = spriteRenderer.GetComponent<SortSpriteLayer>();
    }

    private void Start()
    {
        // Gives each shield its own animation speed between 0.9 and 1.1.
        anim.speed = Random.Range(0.9f, 1.1f);
        attack.attackCollisionEventHandlers -= this.OnAttack;
        attack.attackCollisionEventHandlers += this.OnAttack;
        // The dust sound plays once, at a random time within the first 80% of the orbit time, for
        // example within 8 seconds for the default of 10.
        audioStopwatchID = ChaosStopwatch.Begin(Random.Range(0f, maxOrbitTime * 0.8f));

        // With the orbit disabled, no orbit stopwatch is started, and Update ends the shield only
        // through health.
        if (!disableOrbit)
        {
            orbitStopwatchID = ChaosStopwatch.Begin(maxOrbitTime);
            movement.InitOrbitAngle(spawnAngle);
            movement.orbit = true;
            movement.orbitSpeed = initOrbitSpeed;
            initOrbitRadius = movement.orbitRadius;
            // A bash pushes the orbit out by 0.5 beyond its starting radius.
            extOrbitRadius = initOrbitRadius + 0.5f;
        }

        GameController.allies.Add(gameObject);
    }

    private void Update()
    {
        if (destroyQueued)
        {
            return;
        }

        // Because && binds tighter than ||, health at or below zero ends the shield even when the
        // orbit is disabled.
        if (!disableOrbit && ChaosStopwatch.Check(orbitStopwatchID) || health.CurrentHealthValue <= 0f)
        {
            Reset();

            return;
        }

        if (!audioPlayed && ChaosStopwatch.Check(audioStopwatchID))
        {
            audioPlayed = true;

            SoundManager.PlayAudioWithDistance("EarthDust", transform.position, overridePitch: SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(5, transform.position);
        }
    }

    private void FixedUpdate()
    {
        if (parentTrans != null && !disableOrbit)
        {
            orbitSpeedLerpValue = ChaosStopwatch.GetTimePercentage(orbitStopwatchID);

            // Speed stays at initOrbitSpeed for the first 80% of the orbit time and then follows
            // the lerp. For example, with minOrbitSpeed at its default of 0 and 90% elapsed, the
            // speed is 4 - 4 * 0.9 = 0.4.
            if (orbitSpeedLerpValue > 0.8f)
            {
                movement.orbitSpeed = Mathf.Lerp(initOrbitSpeed, minOrbitSpeed, orbitSpeedLerpValue);
            }

            movement.OrbitTarget(parentTrans.position);
            knockbackVector = movement.orbitVector;
            // Knockback from this shield uses the vector produced by the latest orbit step.
            attack.knockbackOverwriteVector = knockbackVector;
            UpdateShieldSprite(this.knockbackVector);
        }
    }

    public void UpdateShieldSprite(Vector2 givenVector, bool autoFlipX = true, bool forcePositiveX = false, bool useLargeSprite = false)
    {
        if (forcePositiveX && givenVector.x < 0f)
        {
            givenVector = new Vector2(givenVector.x * -1f, givenVector.y);
        }

        // Converts the angle from straight up into an index from 0 to 6. Straight up gives (195 -
        // 0) * 0.033 = 6.4, which becomes 6. Sideways gives 105 * 0.033 = 3.5, which becomes 3.
        // Straight down gives 15 * 0.033 = 0.5, which becomes 0.
        this.calcSpriteIndex = Mathf.Clamp((int)((195f - Vector2.Angle(Vector2.up, givenVector)) * 0.033f), 0, 6);

        // Skips the sprite assignment when the index is unchanged, unless the large sprite is
        // requested.
        if (curSpriteIndex == calcSpriteIndex && !useLargeSprite)
        {
            return;
        }
        
        curSpriteIndex = calcSpriteIndex;

        if (useLargeSprite)
        {
            // Large mode mirrors by setting the renderer's x scale to -1 instead of using mirrored
            // frames.
            if (autoFlipX && givenVector.x < 0f && this.curSpriteIndex != 0 && this.curSpriteIndex != 6)
            {
                this.spriteRenderer.transform.localScale = new Vector3(-1f, this.spriteRenderer.transform.localScale.y, this.spriteRenderer.transform.localScale.z);
            }

            UpdateShieldSpriteLarge();

            return;
        }

        if (autoFlipX && givenVector.x < 0f && curSpriteIndex != 0 && curSpriteIndex != 6)
        {
            // Leftward vectors use the mirrored half of the sheet, so index 2 becomes 10. Indices
            // 0 and 6, straight down and straight up, have no mirror.
            this.curSpriteIndex = 12 - this.curSpriteIndex;
        }

        spriteRenderer.sprite = this.spriteVars[curSpriteIndex];
        this.curSpriteIndex = this.curSpriteIndex;
    }

    /// <summary>
    /// Maps indices 0 to 6 onto large sprites 12 to 16, with 1 and 2 sharing one frame and 4 and 5
    /// sharing another. Any other index leaves the sprite unchanged.
    /// </summary>
    public void UpdateShieldSpriteLarge()
    {
        if (this.curSpriteIndex == 0)
        {
            this.spriteRenderer.sprite = this.spriteVars[12];
        }
        else if (this.curSpriteIndex == 1 || this.curSpriteIndex == 2)
        {
            this.spriteRenderer.sprite = this.spriteVars[13];
        }
        else if (this.curSpriteIndex == 3)
        {
            this.spriteRenderer.sprite = this.spriteVars[14];
        }
        else if (this.curSpriteIndex == 4 || this.curSpriteIndex == 5)
        {
            this.spriteRenderer.sprite = this.spriteVars[15];
        }
        else if (this.curSpriteIndex == 6)
        {
            this.spriteRenderer.sprite = this.spriteVars[16];
        }
    }

    private void OnAttack(Collider2D col)
    {
        // Each landed attack flashes the shield red and runs a bash.
        StartCoroutine(this.health.FlashRed());
        StartCoroutine(BashAnim());
    }

    public void Reset()
    {
        if (destroyQueued)
        {
            return;
        }

        // The flag makes later calls return early and also halts Update and any running bash loop.
        destroyQueued = true;

        StartCoroutine(EndShield());
    }

    private void OnDisable()
    {
        // Only a Player parent keeps a summons list to remove this shield from.
        if (parentEntity is Player)
        {
            (parentEntity as Player).playerSummonsList.Remove(gameObject);
        }

        GameController.allies.Remove(gameObject);
    }

    private IEnumerator BashAnim()
    {
        // The radius jumps out by 0.5 and returns over the 0.5-second stopwatch. The loop stops
        // early if destruction is queued, and the radius is then restored.
        movement.orbitRadius = extOrbitRadius;
        bashStopwatch.IsRunning = true;

        while (!this.destroyQueued && bashStopwatch.IsRunning)
        {
            movement.orbitRadius = Mathf.Lerp(extOrbitRadius, this.initOrbitRadius, bashStopwatch.TimePercentage);
            yield return null;
        }

        movement.orbitRadius = initOrbitRadius;

        yield break;
    }

    private IEnumerator EndShield()
    {
        // Unhooking the handler and stopping the orbit before the delay means no further bashes or
        // orbit steps happen while the shield waits to be destroyed.
        attack.attackCollisionEventHandlers -= this.OnAttack;
        movement.orbit = false;

        if (destroyDelay > 0f)
        {
            yield return new WaitForSeconds(destroyDelay);
        }

        if (playFXOnDestroy)
        {
            SoundManager.PlayAudioWithDistance("EarthPebble", transform.position);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, transform.position);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(1, transform.position, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
        }

        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
