/*
 * Shows a poison ground circle built from child particle systems, an outline sprite and a shadow
 * sprite, sized and tinted for each use. Awake caches each child's emission module and its
 * authored emission rate, and Start hides the circle through Stop. Play activates the object,
 * scales it by radius, picks green or purple colors, restarts emission and fires a burst. Stop
 * cuts live particles to a short fade and then either destroys the object or deactivates it
 * through a delayed coroutine. Play and DelayedDisable share disableQueued and disableStopwatch,
 * so a Play during that wait cancels the pending deactivation.
 */
using System.Collections;
using UnityEngine;

public class PoisonCircle: MonoBehaviour
{
    /// <summary>
    /// Loaded from ChaosBundle on the first read of Prefab and reused after that; it is loaded
    /// again only while the cached reference compares equal to null.
    /// </summary>
    static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Earth/PoisonCircle.prefab");
            }
            return _prefab;
        }
    }

    // Color constants
    public static Color greenEffectColorSolid   = new Color(0.35882f, 0.93725f, 0.38627f, 1f);
    public static Color greenShadowColor   = new Color(0.03529f, 0.19216f, 0.0549f, 0.27451f);
    public static Color greenOutlineColor  = new Color(0.13725f, 0.23529f, 0.14902f, 0.27451f); 
    public static Color greenEffectColorMax= new Color(0.25882f, 0.93725f, 0.28627f, 0.75f    ); 
    public static Color greenEffectColorMin= new Color(0.21569f, 0.78431f, 0.23922f, 0.75f    ); 
    public static Color greenAuraColorMax  = new Color(0.30784f, 0.51961f, 0.32745f, 0.741176f); 
    public static Color greenAuraColorMin  = new Color(0.25294f, 0.37059f, 0.26863f, 0.6549029f); 
    /// <summary>
    /// Static initializers run in text order, so the Min and Max colors these gradients read must
    /// stay declared above them; each gradient gives a particle a start color picked between its
    /// two ends.
    /// </summary>
    public static ParticleSystem.MinMaxGradient greenAuraColor = new ParticleSystem.MinMaxGradient(greenAuraColorMin, greenAuraColorMax);
    public static ParticleSystem.MinMaxGradient greenEffectColor = new ParticleSystem.MinMaxGradient(greenAuraColorMin, greenAuraColorMax);

    public static Color purpleShadowColor  = new Color(0.19216f, 0.03529f, 0.19216f, 0.27451f);
    public static Color purpleOutlineColor = new Color(0.23529f, 0.13725f, 0.23529f, 0.392157f);
    public static Color purpleEffectColorSolid  = new Color(0.6451f, 0.51569f, 0.68431f, 1f     );
    public static Color purpleEffectColorMax= new Color(0.5451f, 0.41569f, 0.58431f, 0.60392f);
    public static Color purpleEffectColorMin= new Color(0.65098f, 0.45882f, 0.73725f, 0.69804f);
    public static Color purpleAuraColorMax = new Color(0.41961f, 0.21176f, 0.41961f, 0.7451f  );
    public static Color purpleAuraColorMin = new Color(0.27059f, 0.15294f, 0.27059f, 0.654902f);
    public static ParticleSystem.MinMaxGradient purpleAuraColor = new ParticleSystem.MinMaxGradient(purpleAuraColorMin, purpleAuraColorMax);
    public static ParticleSystem.MinMaxGradient purpleEffectColor = new ParticleSystem.MinMaxGradient(purpleAuraColorMin, purpleAuraColorMax);

    public float destroyDelay = 0;
    public bool destroyOnDisable = false;

    /// <summary>
    /// Filled in Awake from every ParticleSystem under this object, including those also held in
    /// the named emitter fields; emissionMods and startEmissionRates use the same indices.
    /// </summary>
    ParticleSystem[] particleSystems;
    public ParticleSystem.EmissionModule[] emissionMods;
    /// <summary>
    /// Authored rateOverTime maxima, captured once in Awake so that repeated SetRadius calls scale
    /// from these values instead of compounding on the last scaled rate.
    /// </summary>
    public float[] startEmissionRates;
    /// <summary>
    /// Reusable buffers sized to each emitter's maxParticles in Awake, so Stop can read every live
    /// particle without allocating.
    /// </summary>
    ParticleSystem.Particle[] baseParticles;
    ParticleSystem.Particle[] fgParticles;
    public ParticleSystem fgEmitter, auraEmitter, baseEmitter, skullEmitter;
    public SpriteRenderer effectCircle, shadowSprite;
    /// <summary>
    /// Twice the radius; SetRadius uses it for the transform scale and emission rates, and Play
    /// uses it for the burst count.
    /// </summary>
    float localScale = 1f;
    public ParticleSystem.MainModule fgEmitterMain, auraEmitterMain, baseEmitterMain;

    /// <summary>
    /// Green and DarkGreen take the same branch, and every other PoisonType falls to purple. It
    /// needs the main modules cached in Awake, and writes through those module handles to the
    /// particle systems.
    /// </summary>
    void SetColor(PoisonType pType = PoisonType.Green)
    {
        switch (pType)
        {
            case PoisonType.Green:
                fgEmitterMain.startColor = greenEffectColor;
                baseEmitterMain.startColor = greenEffectColor;
                auraEmitterMain.startColor = greenAuraColor;
                effectCircle.color = greenOutlineColor;
                shadowSprite.color = greenShadowColor;
                break;
            case PoisonType.DarkGreen:
                fgEmitterMain.startColor = greenEffectColor;
                baseEmitterMain.startColor = greenEffectColor;
                auraEmitterMain.startColor = greenAuraColor;
                effectCircle.color = greenOutlineColor;
                shadowSprite.color = greenShadowColor;
                break;
            default:
                fgEmitterMain.startColor = purpleEffectColor;
                baseEmitterMain.startColor = purpleEffectColor;
                auraEmitterMain.startColor = purpleAuraColor;
                effectCircle.color = purpleOutlineColor;
                shadowSprite.color = purpleShadowColor;
                break;
        }
    }

    void SetRadius(float radius = 1f)
    {
        // Example: radius 1.5 gives scale 3, so x and y scale become 3 while z stays 1, and a
        // child authored at 10 particles per second now emits 30.
        localScale = radius * 2;
        transform.localScale = new Vector3(localScale, localScale, 1f);
        for (int i = 0; i < emissionMods.Length; i++)
        {
            emissionMods[i].rateOverTime = new ParticleSystem.MinMaxCurve(startEmissionRates[i] * localScale, startEmissionRates[i] * localScale);
        }
    }

    void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        emissionMods = new ParticleSystem.EmissionModule[particleSystems.Length];
        startEmissionRates = new float[particleSystems.Length];

        for (int i = 0; i < particleSystems.Length; i++)
        {
            // EmissionModule is a struct handle onto its system, so this stored copy still changes
            // the live emitter when Play, Stop and SetRadius write to it.
            emissionMods[i] = particleSystems[i].emission;
            startEmissionRates[i] = emissionMods[i].rateOverTime.constantMax;
        }
        fgEmitterMain = fgEmitter.main;
        auraEmitterMain = auraEmitter.main;
        baseEmitterMain = baseEmitter.main;

        baseParticles = new ParticleSystem.Particle[baseEmitter.maxParticles];
        fgParticles = new ParticleSystem.Particle[fgEmitter.maxParticles];
    }

    void Start()
    {
        // The circle starts hidden: Stop disables the sprites and, unless destroyOnDisable is set,
        // queues deactivation through DelayedDisable.
        Stop();
    }

    public void Play(Vector3 position, float radius = 1f, PoisonType pType = PoisonType.Green)
    {
        // The object is activated first so the particle systems can play even if an earlier Stop
        // deactivated it.
        gameObject.SetActive(true);
        SetRadius(radius);
        SetColor(pType);
        transform.position = position;
        shadowSprite.enabled = true;
        effectCircle.enabled = true;
        for (int i = 0; i < particleSystems.Length; i++)
        {
            emissionMods[i].enabled = true;
            particleSystems[i].Play();
        }
        // The burst grows with scale and truncates: radius 1.2 gives scale 2.4, then 9.6, so 9
        // base particles.
        baseEmitter.Emit((int)(4 * localScale));

        // Clearing both flags cancels a DelayedDisable still waiting from an earlier Stop: its
        // loop ends once IsRunning is false, it then finds disableQueued false, and the object
        // stays active.
        disableQueued = false;
        disableStopwatch.IsRunning = false;
    }

    public void Stop()
    {
        if (gameObject != null)
        {
            shadowSprite.enabled = false;
            effectCircle.enabled = false;
            // Live base and foreground particles get 0.66 seconds left, so they fade out instead
            // of vanishing, while the aura is cleared at once.
            int numBaseParticles = baseEmitter.GetParticles(baseParticles);
            for (int i = 0; i < numBaseParticles; i++)
            {
                baseParticles[i].remainingLifetime = 0.66f;
            }
            baseEmitter.SetParticles(baseParticles, numBaseParticles);

            int numFgParticles = fgEmitter.GetParticles(fgParticles);
            for (int i = 0; i < numFgParticles; i++)
            {
                fgParticles[i].remainingLifetime = 0.66f;
            }
            fgEmitter.SetParticles(fgParticles, numFgParticles);

            auraEmitter.Clear();
            for (int i = 0; i < particleSystems.Length; i++)
            {
                emissionMods[i].enabled = false;
                particleSystems[i].Stop();
            }
            if (destroyOnDisable)
            {
                // With destroyOnDisable the object is destroyed after destroyDelay seconds.
                // Otherwise deactivation is queued only while the object is active, because a
                // coroutine cannot start on an inactive GameObject.
                Destroy(gameObject, destroyDelay);
            }
            else if (gameObject.activeSelf)
            {
                StartCoroutine(DelayedDisable());
            }
        }
    }

    bool disableQueued = false;
    ChaosQuickStopwatch disableStopwatch = new ChaosQuickStopwatch(0.75f);
    /// <summary>
    /// Waits one frame at a time while disableStopwatch reports running, then deactivates the
    /// object only if no Play has cleared disableQueued in the meantime. If a wait is already under
    /// way, a new call just sets IsRunning again and exits, so one coroutine does the waiting.
    /// </summary>
    IEnumerator DelayedDisable()
    {
        if (disableStopwatch.IsRunning)
        {
            disableStopwatch.IsRunning = true;
            yield break;
        }

        disableQueued = true;
        disableStopwatch.IsRunning = true;
        while (disableStopwatch.IsRunning)
        {
            yield return null;
        }
        if (disableQueued)
        {
            disableQueued = false;
            gameObject.SetActive(false);
        }
    }
}
