using Chaos.AnimatorExtensions;
using UnityEngine;

/* Shock Burst Orbs are used in Thunder Javelin to thrown them onto the ground and then cause a burst effect from the skill. This script is responsible for the basic operation of these Burst Orbs
*/
public class ShockBurstOrb : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockBurstOrb.prefab"));
        }
    }

    /// <summary>
    /// Tint used for the flash material in Default mode.
    /// </summary>
    public static readonly Color flashColor = new Color(1, 0.93f, 0.77f, 1f);

    #region Inspector Connections

    /// <summary>
    /// Static, so the value Init sets becomes the default for orbs created after it, and Awake
    /// reads it.
    /// </summary>
    public static float delayTime = 0.25f; //time in seconds that the orb waits before throwing
    public SpriteRenderer sprite;
    public SpriteRenderer floatSprite;
    public Movement movement;
    public ThrownItem throwScript;
    public Animator anim;

    #endregion

    #region Variables

    private ChaosQuickStopwatch destroyTimer;
    private ChaosQuickStopwatch lifeStopwatch;
    private ChaosQuickStopwatch delayStopwatch;

    private bool delayCompleted = false;

    private bool destroyQueued = false;

    private ShockBurstOrbMode mode = ShockBurstOrbMode.Default;
    private bool initialized = false; //flag to show if the functions all have info about skill level and position passed
    private bool frameSkipped = false;

    #endregion

    #region Connections

    private string skillCat = string.Empty; //The category of the skill that instantiated the encapsulating instance
    private string skillID = string.Empty; //The ID of the skill that instantiated the encapsulating instance
    private int skillLvl = 1; //level of magnitude for when this is placed by a skill
    [HideInInspector]
    public Vector2 throwPosition = Vector2.zero; //the vector the orb is thrown to (expected from skill > script instantiation

    #endregion

    #region Frisbee Variables/Connections

    //other flags
    private bool morphPlayed = false;
    private bool floatPlayed = false;
    private bool landPlayed = false;

    [HideInInspector]
    public bool autoDestroy = true;
    public bool frisbeeThrowStarted = false;
    public bool useInitBurst = false;

    //vectors
    private Vector2 currentPosition;

    #endregion

    #region Generic Initialization

    private void Awake()
    {
        // Stopwatches are built here so Init can change their delay before starting them.
        delayStopwatch = new ChaosQuickStopwatch(delayTime);
        lifeStopwatch = new ChaosQuickStopwatch(5f);
        // In Frisbee mode, the wait between a charged burst and the Break effect.
        destroyTimer = new ChaosQuickStopwatch(ThunderJavelin.burstDelay);
    }

    // generic init function when called by a skill
    public void Init(string givenCat, string givenID, int givenLevel, Vector2 givenPosition, float givenDelay = 0.275f, ShockBurstOrbMode givenMode = ShockBurstOrbMode.Default)
    {
        //save the info locally for functional use
        skillCat = givenCat;
        skillID = givenID;
        skillLvl = givenLevel;
        throwPosition = givenPosition;
        delayTime = givenDelay;

        // Sets the throw delay without starting it; each mode starts its timers when it needs
        // them.
        delayStopwatch.SetDelay(delayTime, false, false);

        //play animation
        anim.Play("Spawn", -1, 0f);

        mode = givenMode;

        // Update does nothing until this is set, so an orb that is never initialised stays idle.
        initialized = true; //tell the script that all connections are set up and the orb can now be used

        // Default mode starts timing at once; Frisbee waits for FrisbeeThrow to start the delay
        // stopwatch.
        switch(mode)
        {
            case ShockBurstOrbMode.Default:
                floatSprite.material.SetColor("_FlashColor", flashColor);
                lifeStopwatch.IsRunning = true;
                delayStopwatch.IsRunning = true;
                break;
            case ShockBurstOrbMode.Frisbee:
                break;
        }
    }

    #endregion

    #region Throw Functionality

    void Update()
    {
        if (!initialized)
        {
            return;
        }

        // Skips the first frame after Init so the Spawn animation set in Init is running before
        // the first check.
        if(!frameSkipped)
        {
            frameSkipped = true;
            return;
        }

        switch(mode)
        {
            case ShockBurstOrbMode.Default:
                ThrowUpdate();
                break;
            case ShockBurstOrbMode.Frisbee:
                FrisbeeUpdate();
                break;
        }
    }

    void ThrowUpdate()
    {
        if (destroyQueued)
        {
            return;
        }

        //check for how long the orb has been hanging
        if (!lifeStopwatch.IsRunning)
        {
            Burst();
            return;
        }

        if (!delayCompleted)
        {
            if (!delayStopwatch.IsRunning)
            {
                delayCompleted = true; //this is to prevent many calls and flag the orb as already started the throw process
                throwScript.ThrowToTargetVector(throwPosition); //initiate the throw

                //added for laser turret
                if(useInitBurst)
                {
                    SoundManager.PlayWithDistAndSPR("MetalClang", transform.position, 1f);
                    LightningBurst.CreateBurst(transform.position + Vector3.up, skillCat, skillID, 3, 1.5f, false);
                }
            }
        }
        else
        {
            // Flash rises from 0.5 to 1 as the throw goes on, brightest on arrival.
            floatSprite.material.SetFloat("_FlashAmount", Globals.LerpWithRange(0.5f, 1f, throwScript.PercentComplete));
        }
    }

    /// <summary>
    /// Frisbee steps go in order: morph, float, wait for the throw to land, then break after a
    /// burst. Each step returns until its animation finishes.
    /// </summary>
    void FrisbeeUpdate()
    {
        if(!morphPlayed)
        {
            // Morphs once two thirds of the Spawn animation has played.
            if(anim.AnimPlayed(primaryTrigger: 0.66f))
            {
                morphPlayed = true;
                anim.Play("FrisbeeMorph", -1, 0f);
            }
            return;
        }

        if(!floatPlayed)
        {
            if(anim.AnimPlayed())
            {
                // A random start frame keeps several floating orbs out of step.
                anim.Play("FrisbeeFloat", -1, Random.value);
                floatPlayed = true;
            }
            return;
        }

        if(frisbeeThrowStarted)
        {
            // The delay stopwatch doubles as the flight time because FrisbeeThrow sets
            // baseFlightTime to delayTime.
            if(delayStopwatch.IsRunning)
            {
                return;
            }
            
            if(!landPlayed)
            {
                landPlayed = true;
                anim.Play("TargetMorph", -1, 0f);

                currentPosition = transform.position;
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.15f, emitPosition: currentPosition + Vector2.down);
                PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(4, currentPosition);
                SoundManager.PlayWithDistAndSPR("MetalClang", currentPosition, 1.2f);
            }
        }

        // Set by Burst, which also starts destroyTimer; the orb breaks only once that timer has
        // run out.
        if(destroyQueued)
        {
            if(destroyTimer.IsRunning)
            {
                return;
            }
            Break();
        }
    }

    public void Break()
    {
        currentPosition = transform.position + Vector3.up;
        PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(5, currentPosition, ParticleEffectOverrides.StartSpeed1p5);
        PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(3, currentPosition + Vector2.up);
        PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(6, currentPosition);
        PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(4, currentPosition + Vector2.up);
        SoundManager.PlayWithDistAndSPR("IonSpike", currentPosition);
        Reset();
    }

    public void FrisbeeThrow()
    {
        delayStopwatch.IsRunning = true;
        frisbeeThrowStarted = true;
        // The flight lasts exactly the delay, so the landing effects fire as it touches down.
        throwScript.baseFlightTime = delayTime;
        throwScript.throwHeight = 2f;
        throwScript.ThrowToTargetVector(throwPosition);
        anim.Play("FrisbeeThrow", -1, 0f);
    }

    #endregion

    #region Burst

    public void Burst()
    {
        if (destroyQueued)
        {
            return;
        }

        // Stops a second Burst call, whether from the life limit or an outside caller, from
        // damaging twice.
        destroyQueued = true; //this is done to insure this isn't done twice

        SoundManager.PlayWithDistAndSPR("Shockwave", transform.position);

        if(mode == ShockBurstOrbMode.Default)
        {
            //run burst effects; these lines create the bang effects
            LightningBurst.CreateBurst(mode == ShockBurstOrbMode.Frisbee ? sprite.transform.position : transform.position + Vector3.up, skillCat, skillID, skillLvl, 2f, false);
            PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(3, transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(5, transform.position);

            if (gameObject != null)
            {
                Reset();
            }
        }
        else
        {
            destroyTimer.IsRunning = true;
            anim.Play("TargetCharged", -1, 0f);
        }
    }

    private void Reset()
    {
        // With autoDestroy off, the object is kept and every field goes back to its first state so
        // it can be used again.
        if (autoDestroy)
        {
            Destroy(gameObject);
            return;
        }

        //reset values
        initialized = false;
        frameSkipped = false;
        destroyQueued = false;
        mode = ShockBurstOrbMode.Default;
        skillCat = string.Empty;
        skillID = string.Empty;
        skillLvl = 1;
        throwPosition = Vector2.zero;

        //visual reset
        anim.Play("Hidden", -1, 0f);

        //timers
        delayStopwatch.IsRunning = false;
        lifeStopwatch.IsRunning = false;
        delayCompleted = false;

        //throwscript
        throwScript.baseFlightTime = 0.25f;
        throwScript.throwHeight = 3.5f;

        //frizbee
        destroyTimer.IsRunning = false;
        morphPlayed = false;
        floatPlayed = false;
        landPlayed = false;
        frisbeeThrowStarted = false;
        floatSprite.material.SetFloat("_FlashAmount", 0f);

        useInitBurst = false;
    }

    #endregion
}
