/*
 * Runs a wind projectile that slows, over half a second, from its launch speed to a random speed
 * between 5 and 9. On reset it spawns a wind twirl, a dust ring and an ending sound.
 */
using System;
using UnityEngine;

public class SonicBoom : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/SonicBoom.prefab"));
		}
	}
	private bool slowCompleted;
	private ChaosQuickStopwatch slowStopwatch = new ChaosQuickStopwatch(0.5f);
	private float slowSpeed = 5;
	private float speedLerpVal;
	private float oriSpeed;

	public override void Start()
	{
		base.Start();
		// The stopwatch is created as a field but only starts here, so the slowdown begins at
		// Start.
		slowStopwatch.IsRunning = true;
		slowSpeed = UnityEngine.Random.Range(5f, 9f);
		oriSpeed = this.moveSpeed;
	}

	public override void Update()
	{
		base.Update();
		if (!slowCompleted)
		{
			speedLerpVal = slowStopwatch.TimePercentage;
			moveSpeed = Mathf.Lerp(oriSpeed, slowSpeed, speedLerpVal);
			if (speedLerpVal >= 1f) {
				// After the 0.5 s blend, Update stops touching moveSpeed.
				slowCompleted = true;
			}
		}
	}

	public override void ResetProjectile()
	{
		base.ResetProjectile();
		// The twirl is tilted by a random ±30 degrees and turned a further 180 degrees on half the
		// resets.
		PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, base.transform.position, ParticleEffectOverrides.FlipX, new Vector3(0f, 0f, UnityEngine.Random.Range(-30f, 30f) + (Globals.RandBool ? 0f : 180f)), 0f, null);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, -1f, -1f, transform.position, default(Vector3));
		SoundManager.PlayAudioWithDistance("WindArrowEnd", (Vector2)base.transform.position);
	}
}
