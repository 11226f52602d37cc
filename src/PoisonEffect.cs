/*
 * Runs a poison particle effect whose child systems take their color from PoisonType, using the
 * shared gradients on PoisonCircle. Awake caches every child's emission and main modules, plus the
 * named emitters' main modules. Start applies color, simulation space and prewarm, then plays all
 * systems. Disable stops emission and destroys the object after a delay.
 */
using UnityEngine;

public class PoisonEffect : BaseEffect
{
    public ParticleSystem bgEmitter, fgEmitter, skullEmitter;
    public ParticleSystem.MainModule bgEmitterMain, fgEmitterMain, skullEmitterMain;
    public PoisonType poisonType;
    ParticleSystem[] particleSystems;
    public ParticleSystem.EmissionModule[] emissionMods;
    public ParticleSystem.MainModule[] mainMods;
    public bool worldSpaceSkulls = false;
    public bool prewarm = true;
    public bool worldSpace = true;
    float destroyDelay = 1.5f;

    static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PoisonEffect.prefab");
            }
            return _prefab;
        }
    }


    void SetColor(PoisonType pType = PoisonType.Green)
    {
        // Green and DarkGreen both use the green gradient, and any other type uses purple. Only
        // the foreground and background emitters are tinted.
        switch (pType)
        {
            case PoisonType.Green:
                fgEmitterMain.startColor = PoisonCircle.greenEffectColor;
                bgEmitterMain.startColor = PoisonCircle.greenEffectColor;
                break;
            case PoisonType.DarkGreen:
                fgEmitterMain.startColor = PoisonCircle.greenEffectColor;
                bgEmitterMain.startColor = PoisonCircle.greenEffectColor;
                break;
            default:
                fgEmitterMain.startColor = PoisonCircle.purpleEffectColor;
                bgEmitterMain.startColor = PoisonCircle.purpleEffectColor;
                break;
        }
    }

    void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        emissionMods = new ParticleSystem.EmissionModule[particleSystems.Length];
        mainMods = new ParticleSystem.MainModule[particleSystems.Length];

        for (int i = 0; i < particleSystems.Length; i++)
        {
            emissionMods[i] = particleSystems[i].emission;
            mainMods[i] = particleSystems[i].main;
        }
        bgEmitterMain = bgEmitter.main;
        fgEmitterMain = fgEmitter.main;
        skullEmitterMain = skullEmitter.main;
    }

    void Start()
    {
        SetColor(poisonType);
        // With world simulation, skull particles stay where they were emitted when the effect
        // moves.
        if (worldSpaceSkulls)
        {
            var mainMod = skullEmitter.main;
            mainMod.simulationSpace = ParticleSystemSimulationSpace.World;
        }
        for (int i = 0; i < mainMods.Length; i++)
        {
            // With the defaults, prewarm and worldSpace both true, each system keeps its prefab
            // settings and simply plays. If either is false, the system is stopped and cleared
            // before its prewarm flag and simulation space are rewritten, then played again.
            if (!prewarm || !worldSpace)
            {
                particleSystems[i].Stop();
                particleSystems[i].Clear();
                mainMods[i].prewarm = prewarm;
                mainMods[i].simulationSpace = worldSpace ? ParticleSystemSimulationSpace.World : ParticleSystemSimulationSpace.Local;
            }
            particleSystems[i].Play();
        }
    }

    public override void Disable()
    {
        if (gameObject != null)
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                emissionMods[i].enabled = false;
                particleSystems[i].Stop();
            }

            // Stopping emission first lets existing particles run on for the 1.5 second
            // destroyDelay before the object is removed.
            Destroy(gameObject, destroyDelay);
        }
    }

    /// <summary>
    /// Stops the skull emitter alone; the other systems keep running.
    /// </summary>
    public void DisableSkullEmitter()
    {
        var emissionMod = skullEmitter.emission;
        emissionMod.enabled = false;
        skullEmitter.Stop();
    }
}
