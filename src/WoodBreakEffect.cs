/*
 * Emits wood break particles tinted by a wood color. Each emit or play call passes its overrides
 * through ApplyWoodColor, which fills in a slightly randomized start color unless the caller
 * already set one. The colors come from a static table filled once by the static constructor.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Emits wood break particles.
/// </summary>
public class WoodBreakEffect : ParticleEffect
{
	public enum WoodColor
	{
		Default,
		Tree,
	} 

	public static Dictionary<WoodColor, Color32> woodColors;

	static WoodBreakEffect()
	{
		woodColors = new Dictionary<WoodColor, Color32>();
		woodColors.Add(WoodColor.Default, new Color32(255, 255, 255, 255));
		woodColors.Add(WoodColor.Tree, new Color32(160, 160, 160, 255));
	}

	new public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null,
		Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, WoodColor woodColor = WoodColor.Default)
	{
		overrides = ApplyWoodColor(overrides, woodColor);
		base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}
	/// <summary>
	/// Hides the base version, keeps the loop argument and always uses the default wood color.
	/// </summary>
	new public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null,
		float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, bool loop = true)
	{
		overrides = ApplyWoodColor(overrides, WoodColor.Default);
		base.Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop);
	}
	/// <summary>
	/// This overload takes a wood color but always plays looped.
	/// </summary>
	public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null,
		float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, WoodColor woodColor = WoodColor.Default)
	{
		overrides = ApplyWoodColor(overrides, woodColor);
		base.Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, true);
	}

	public ParticleSystemOverride ApplyWoodColor(ParticleSystemOverride pSysOverride = null, WoodColor woodColor = WoodColor.Default)
	{
		// Each call darkens the color by a random factor. For example, Tree's 160 channels times
		// 0.95 give 152 after the byte cast truncates, and alpha keeps its table value.
		float rand = UnityEngine.Random.Range(0.9f, 1);
		// The dictionary lookup throws KeyNotFoundException for a WoodColor value that is not in
		// the table.
		Color32 chosenColor = new Color32((byte)(woodColors[woodColor].r * rand), (byte)(woodColors[woodColor].g * rand), (byte)(woodColors[woodColor].b * rand), woodColors[woodColor].a);

		if (pSysOverride == null)
		{
			pSysOverride = new ParticleSystemOverride()
			{
				startColor = chosenColor
			};
		}
		else if (pSysOverride.startColor == null)
		{
			// An existing start color is left as it is, so the wood tint applies only when none
			// was set. A passed override object is changed in place.
			pSysOverride.startColor = chosenColor;
		}

		return pSysOverride;
	}
}
