/*
 * Gives pooled leaf particles a palette tint with a slight random brightness boost before emitting
 * or playing them. Both EmitSingle and the leafColor PlaySingle overload pass the caller's
 * override through ApplyLeafColor, then hand it to the base Emit or Play. ApplyLeafColor makes
 * sure a shared static override is never changed in place, and it keeps any start color the caller
 * already set. The palette is a static dictionary filled once by the static constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeafEmitter : ParticleEffect
{
	public enum LeafColor
	{
		Green = 0,
		Purple = 1,
		YellowGreen = 2,
		LightGreen = 3,
		Magenta = 4
	}

	/// <summary>
	/// Holds one Color32 per LeafColor value, all opaque; a value outside the five enum members has
	/// no entry and would make the lookup in ApplyLeafColor throw.
	/// </summary>
	public static Dictionary<LeafColor, Color32> leafColors;

	public ParticleSystemOverride ApplyLeafColor(ParticleSystemOverride pSysOverride = null, LeafColor leafColor = LeafColor.Green)
	{
		// Each RGB channel is scaled by the same factor, so the hue stays put and only the
		// brightness rises; the highest palette channel is 204, and 204 * 1.2 = 244.8, so the byte
		// cast cannot overflow.
		float num = UnityEngine.Random.Range(1f, 1.2f);
		Color32 startColor = new Color32((byte)(leafColors[leafColor].r * num), (byte)(leafColors[leafColor].g * num), (byte)(leafColors[leafColor].b * num), leafColors[leafColor].a);
		if (pSysOverride == null)
		{
			pSysOverride = new ParticleSystemOverride
			{
				startColor = startColor
			};
			pSysOverride.startColor = startColor;
		}
		else
		{
			// Static overrides are shared by every caller, so setting a color on one would tint
			// later effects; writing to a copy avoids that.
			if (ParticleEffectOverrides.IsStaticOverride(pSysOverride))
			{
				pSysOverride = new ParticleSystemOverride(pSysOverride);
			}
			// A start color set by the caller wins over the palette.
			if (!pSysOverride.startColor.HasValue)
			{
				pSysOverride.startColor = startColor;
			}
		}
		return pSysOverride;
	}

	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, LeafColor leafColor = LeafColor.Green)
	{
		overrides = ApplyLeafColor(overrides, leafColor);
		Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}

	public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true)
	{
		// Forwards to the leafColor overload with Green; the loop argument is not passed on.
		PlaySingle(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, LeafColor.Green);
	}

	public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, LeafColor leafColor = LeafColor.Green)
	{
		overrides = ApplyLeafColor(overrides, leafColor);
		Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime);
	}

	static LeafEmitter()
	{
		Dictionary<LeafColor, Color32> dictionary = new Dictionary<LeafColor, Color32>();
		dictionary.Add(LeafColor.Green, new Color32(123, 193, 82, byte.MaxValue));
		dictionary.Add(LeafColor.YellowGreen, new Color32(158, 171, 102, byte.MaxValue));
		dictionary.Add(LeafColor.Purple, new Color32(197, 126, 192, byte.MaxValue));
		dictionary.Add(LeafColor.LightGreen, new Color32(115, 161, 97, byte.MaxValue));
		dictionary.Add(LeafColor.Magenta, new Color32(204, 25, 102, byte.MaxValue));
		leafColors = dictionary;
	}
}
