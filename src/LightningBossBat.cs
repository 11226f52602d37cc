/*
 * Drives a spinning bat sprite that is thrown from a point and then breaks with debris, sparks, a
 * lightning strike and a sound.
 */
using UnityEngine;

public class LightningBossBat : MonoBehaviour
{
	private static GameObject prefab;

	public Animator anim;

	public Transform spriteTrans;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Lightning/LightningBossBat.prefab"));
		}
	}

	public void Throw(Vector3 startPos, bool flipX = false)
	{
		// The scale is reset first because pooled instances may still be flipped from an earlier
		// throw.
		base.transform.localScale = Vector3.one;
		// The horizontal offset mirrors with flipX: from startPos (0,0) it ends at (-0.75, 1.625),
		// or at (0.75, 1.625) when flipped.
		base.transform.position = startPos + new Vector3(-0.75f * ((!flipX) ? 1 : (-1)), 1.625f);
		if (flipX)
		{
			base.transform.localScale = Globals.ScaleVecFlipX;
		}
		// A normalized time of 0 restarts Spin from its first frame even if it is already playing.
		anim.Play("Spin", -1, 0f);
	}

	public void Break()
	{
		// Effects spawn at the sprite's current position, not the root's, and the conversion to
		// Vector2 drops z.
		Vector2 vector = spriteTrans.position;
		PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(6, vector, ParticleEffectOverrides.Radius0p25);
		PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(8, vector);
		LightningStrike lightningStrike = Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, vector);
		lightningStrike.spawnBurnMark = false;
		lightningStrike.spawnLightningBurst = true;
		SoundManager.PlayWithDistAndSPR("MetalBreak", base.transform.position, 1f);
	}
}
