/*
 * Emits rock debris through the ParticleEffect base, choosing a renderer material and start color
 * for each RockDebrisType. A set of static ParticleSystemOverride presets is built lazily and
 * shared by every caller. PlaySingle and EmitSingle take an optional override, replace a null with
 * a new one and a shared preset with a copy, apply the debris type through SetRockDebrisType, then
 * call the base Play or Emit. The overloads without a type route to RockDebrisType.Default.
 */
using UnityEngine;

public class RockDebrisEmitter : ParticleEffect
{
    public Material defaultMaterial, lightMaterial;
    ParticleSystemRenderer pSysRenderer;
    /// <summary>
    /// Each preset below is one shared instance, built on first read. Anything that writes to a
    /// preset changes it for every later caller, which is why PlaySingle and EmitSingle copy
    /// overrides that IsStaticOverride matches before a color is written.
    /// </summary>
    static ParticleSystemOverride _floorExplosionOverride;
    public static ParticleSystemOverride FloorExplosionOverride
    {
        get
        {
            if (_floorExplosionOverride == null)
            {
                // The floor presets all use angle 40. Short drops to speed 15 and 0.2 s, R1p5 and
                // R2 widen the radius, and R3 uses radius 3 with speed 50 over 0.25 s.
                _floorExplosionOverride = new ParticleSystemOverride
                {
                    startSpeed = 20f,
                    radius = 0.5f,
                    angle = 40f,
                    startLifetime = 0.4f
                };
            }
            return _floorExplosionOverride;
        }
    }

    static ParticleSystemOverride _floorExplosionOverrideShort;
    public static ParticleSystemOverride FloorExplosionOverrideShort
    {
        get
        {
            if (_floorExplosionOverrideShort == null)
            {
                _floorExplosionOverrideShort = new ParticleSystemOverride
                {
                    startSpeed = 15f,
                    radius = 0.5f,
                    angle = 40f,
                    startLifetime = 0.2f
                };
            }
            return _floorExplosionOverrideShort;
        }
    }

    static ParticleSystemOverride _floorExplosionOverrideR1p5;
    public static ParticleSystemOverride FloorExplosionOverrideR1p5
    {
        get
        {
            if (_floorExplosionOverrideR1p5 == null)
            {
                _floorExplosionOverrideR1p5 = new ParticleSystemOverride
                {
                    startSpeed = 20f,
                    radius = 1.5f,
                    angle = 40f,
                    startLifetime = 0.4f
                };
            }
            return _floorExplosionOverrideR1p5;
        }
    }

    static ParticleSystemOverride _floorExplosionOverrideR2;
    public static ParticleSystemOverride FloorExplosionOverrideR2
    {
        get
        {
            if (_floorExplosionOverrideR2 == null)
            {
                _floorExplosionOverrideR2 = new ParticleSystemOverride
                {
                    startSpeed = 20f,
                    radius = 2f,
                    angle = 40f,
                    startLifetime = 0.4f
                };
            }
            return _floorExplosionOverrideR2;
        }
    }

    static ParticleSystemOverride _floorExplosionOverrideR3;
    public static ParticleSystemOverride FloorExplosionOverrideR3
    {
        get
        {
            if (_floorExplosionOverrideR3 == null)
            {
                _floorExplosionOverrideR3 = new ParticleSystemOverride
                {
                    startSpeed = 50f,
                    radius = 3f,
                    angle = 40f,
                    startLifetime = 0.25f
                };
            }
            return _floorExplosionOverrideR3;
        }
    }

    static ParticleSystemOverride _CircleExplosionOverride;
    public static ParticleSystemOverride CircleExplosionOverride
    {
        get
        {
            if (_CircleExplosionOverride == null)
            {
                // The circle presets use angle 80, against 40 for the floor presets. Med and Small
                // scale radius and speed down from 0.6 and 22, and the Small Fast and Slow
                // variants vary speed and lifetime around the 0.25 radius.
                _CircleExplosionOverride = new ParticleSystemOverride
                {
                    startSpeed = (22f),
                    radius = (0.6f),
                    angle = 80f,
                    startLifetime = (0.4f)
                };
            }
            return _CircleExplosionOverride;
        }
    }

    static ParticleSystemOverride _MedCircleExplosionOverride;
    public static ParticleSystemOverride MedCircleExplosionOverride
    {
        get
        {
            if (_MedCircleExplosionOverride == null)
            {
                _MedCircleExplosionOverride = new ParticleSystemOverride
                {
                    startSpeed = (16f),
                    radius = (0.4f),
                    angle = 80f,
                    startLifetime = (0.4f)
                };
            }
            return _MedCircleExplosionOverride;
        }
    }

    static ParticleSystemOverride _SmallCircleExplosionOverride;
    public static ParticleSystemOverride SmallCircleExplosionOverride
    {
        get
        {
            if (_SmallCircleExplosionOverride == null)
            {
                _SmallCircleExplosionOverride = new ParticleSystemOverride
                {
                    startSpeed = (10f),
                    radius = (0.25f),
                    angle = 80f,
                    startLifetime = (0.35f)
                };
            }
            return _SmallCircleExplosionOverride;
        }
    }

    static ParticleSystemOverride _SmallCircleFastExplosionOverride;
    public static ParticleSystemOverride SmallCircleFastExplosionOverride
    {
        get
        {
            if (_SmallCircleFastExplosionOverride == null)
            {
                _SmallCircleFastExplosionOverride = new ParticleSystemOverride
                {
                    startSpeed = (20f),
                    radius = (0.25f),
                    angle = 80f,
                    startLifetime = (0.35f)
                };
            }
            return _SmallCircleFastExplosionOverride;
        }
    }

    static ParticleSystemOverride _SmallCircleSlowExplosionOverride;
    public static ParticleSystemOverride SmallCircleSlowExplosionOverride
    {
        get
        {
            if (_SmallCircleSlowExplosionOverride == null)
            {
                _SmallCircleSlowExplosionOverride = new ParticleSystemOverride
                {
                    startSpeed = (14f),
                    radius = (0.25f),
                    angle = 80f,
                    startLifetime = (0.25f)
                };
            }
            return _SmallCircleSlowExplosionOverride;
        }
    }

    static ParticleSystemOverride _smallFormEffect;
    public static ParticleSystemOverride SmallFormEffect
    {
        get
        {
            if (_smallFormEffect == null)
            {
                // A negative start speed sends particles back toward the center, so this preset
                // gathers debris inward: at 15 units per second over 0.12 s they cover about 1.8
                // of the 2.5 radius.
                _smallFormEffect = new ParticleSystemOverride
                {
                    startSpeed = -15f,
                    radius = 2.5f,
                    startLifetime = 0.12f
                };
            }
            return _smallFormEffect;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // base.Awake runs first; then the renderer on the base class's effectEmitter is cached so
        // SetRockDebrisType can swap its material.
        pSysRenderer = effectEmitter.GetComponent<ParticleSystemRenderer>();
    }

    public void PlaySingle(RockDebrisType debrisType, float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true)
    {
        // A null becomes a fresh override and a shared preset becomes a copy, so SetRockDebrisType
        // can write startColor without touching anything another caller holds.
        if (overrides == null)
        {
            overrides = new ParticleSystemOverride();
        }
        else if (ParticleEffectOverrides.IsStaticOverride(overrides))
        {
            overrides = new ParticleSystemOverride(overrides);
        }

        // The material is set on the emitter's renderer and stays in place until the next
        // SetRockDebrisType call.
        SetRockDebrisType(debrisType, overrides);

        Play(emissionRate, position, overrides, playTime: playTime, followTransform: followTransform, localEulerAngles: localEulerAngles);
    }

    public void EmitSingle(RockDebrisType debrisType, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null)
    {
        if (overrides == null)
        {
            overrides = new ParticleSystemOverride();
        }
        else if (ParticleEffectOverrides.IsStaticOverride(overrides))
        {
            overrides = new ParticleSystemOverride(overrides);
        }

        SetRockDebrisType(debrisType, overrides);

        // Emit is virtual, so in a subclass such as RockBurstDirectionalEffect the rotation is
        // remapped by its override.
        Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    }

    public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true)
    {
        // Routes to the typed overload with RockDebrisType.Default, which applies defaultMaterial
        // and a white start color.
        PlaySingle(RockDebrisType.Default, emissionRate, position, overrides, playTime, followTransform, localEulerAngles);
    }

    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null)
    {
        EmitSingle(RockDebrisType.Default, particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    }

    public void SetRockDebrisType(RockDebrisType debrisType, ParticleSystemOverride overrides)
    {
        // PlaySingle and EmitSingle already pass a copy of a static preset; this copy only keeps a
        // direct call from writing into the preset.
        if (ParticleEffectOverrides.IsStaticOverride(overrides))
            overrides = new ParticleSystemOverride(overrides);
        // White is written first so that an override reused from an earlier Dark call is reset;
        // only Dark replaces it, with a 0.5 gray tint.
        overrides.startColor = (Color32)Color.white;
        switch (debrisType)
        {
            // Light and Dark share lightMaterial and differ only in start color.
            case RockDebrisType.Light:
                pSysRenderer.material = lightMaterial;
                break;
            case RockDebrisType.Dark:
                pSysRenderer.material = lightMaterial;
                overrides.startColor = (Color32)new Color(0.5f, 0.5f, 0.5f, 1f);
                break;
            default:
                pSysRenderer.material = defaultMaterial;
                break;
        }
    }
}
