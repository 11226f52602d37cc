/*
 * Holds two shared, lazily built ParticleSystemOverride presets for a rock forming effect that the
 * ParticleEffect base plays.
 */
using UnityEngine;

public class RockFormEffect : ParticleEffect
{
    static ParticleSystemOverride smallSettings;
    public static ParticleSystemOverride SmallSettings
    {
        get
        {
            if (smallSettings == null)
            {
                // A negative speed pulls particles inward: at 15 per second, 0.125 s covers about
                // 1.9 of the 2 radius here, while MedSettings' 0.2 s covers 3, its full radius;
                // both emit at a rate of 20.
                smallSettings = new ParticleSystemOverride();
                smallSettings.startSpeed = -15f;
                smallSettings.radius = 2f;
                smallSettings.startLifetime = 0.125f;
                smallSettings.emissionRate = 20;
            }
            return smallSettings;
        }
    }

    static ParticleSystemOverride medSettings;
    public static ParticleSystemOverride MedSettings
    {
        get
        {
            if (medSettings == null)
            {
                medSettings = new ParticleSystemOverride();
                medSettings.startSpeed = -15f;
                medSettings.radius = 3f;
                medSettings.startLifetime = 0.2f;
                medSettings.emissionRate = 20;
            }
            return medSettings;
        }
    }
}
