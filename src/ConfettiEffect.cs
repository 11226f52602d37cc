using System.Collections;
using UnityEngine;

/// <summary>
/// The pooled confetti burst (chests, piñatas, balloons, slots). EmitSingle can colour one burst
/// with a gradient; the next call starts again from the prefab's own colours.
/// </summary>
public class ConfettiEffect : ParticleEffect
{
    // Piñata confetti: each piece takes a random colour between a pink and a light blue.
    private static ParticleSystem.MinMaxGradient? _pinataMinMaxGradient;
    public static ParticleSystem.MinMaxGradient PinataMinMaxGradient
    {
        get
        {
            if (_pinataMinMaxGradient == null)
            {
                _pinataMinMaxGradient = new ParticleSystem.MinMaxGradient(new Color(1f, 0.4f, 0.7f, 1f), new Color(0.3f, 0.8f, 1f, 1f));
            }
            return _pinataMinMaxGradient.Value;
        }
    }

    // A small burst: the pieces start from a circle of radius 0.25. Shared instance, read-only.
    private static ParticleSystemOverride _smallCircleOverride;
    public static ParticleSystemOverride SmallCircleOverride
    {
        get
        {
            if (_smallCircleOverride == null)
            {
                _smallCircleOverride = new ParticleSystemOverride()
                {
                    radius = 0.25f
                };
            }
            return _smallCircleOverride;
        }
    }

    /// <summary>
    /// Emits one burst; with a gradient the pieces take their start colour from it (a start colour
    /// in overrides still wins, as it is applied after).
    /// </summary>
    public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystem.MinMaxGradient? colorGradient = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null)
    {
        if (delayTime > 0f)
        {
            gameObject.SetActive(true);
            StartCoroutine(EmitSingleDelayed(particleCount, position, colorGradient, overrides, localEulerAngles, delayTime, sortYOffset));
            return;
        }

        // The gradient stands in for the recorded start colour during this emit only.
        ParticleSystem.MinMaxGradient recordedColor = initialSettings.startColor;
        if (colorGradient != null)
        {
            initialSettings.startColor = colorGradient.Value;
        }
        Emit(particleCount, position, overrides, localEulerAngles, 0f, sortYOffset);
        initialSettings.startColor = recordedColor;
    }

    private IEnumerator EmitSingleDelayed(int? particleCount, Vector3? position, ParticleSystem.MinMaxGradient? colorGradient, ParticleSystemOverride overrides, Vector3? localEulerAngles, float delayTime, float? sortYOffset)
    {
        delayRunning = true;
        yield return new WaitForSeconds(delayTime);
        delayRunning = false;
        EmitSingle(particleCount, position, colorGradient, overrides, localEulerAngles, 0f, sortYOffset);
    }
}
