/*
 * A melee lightning punch with an optional burst phase that extends the attack. With burst on, the
 * first EndAttack call does not end the attack. It starts a hit-interval stopwatch and a lifetime
 * of hitInterval × hitCount + 0.5 seconds. FixedUpdate then pulses the collider and effects until
 * the stopwatch is done, and the second EndAttack call finishes through the base class.
 */
using UnityEngine;

public class LightningFistBasic : MeleeAttackObject
{
	private static GameObject prefab;
	public ParticleSystem burstEffect;
	private int emitCount = 8;
	private bool useBurst;
	private int hitCount = 3;
	private float hitInterval = 0.15f;
	private bool burstStarted;
	private int hitStopwatchID;
	private bool destroyQueued;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/LightningFistBasic.prefab");
			}
			return prefab;
        }
    }
	public void Initialize(int givenLevel, bool givenBurst)
	{
		useBurst = givenBurst;
		// Only level 3 changes the defaults: 5 hits 0.125 seconds apart at 1.5 times the scale,
		// plus the negate script when bursting.
		if (givenLevel == 3)
		{
			hitCount = 5;
			hitInterval = 0.125f;
			transform.localScale *= 1.5f;
			if (useBurst)
			{
				negateScript.enabled = true;
				negateScript.skillCategory = attack.atkInfo.skillCategory;
			}
		}
    }
	public override void Start()
	{
		base.Start ();
		endAnimTime = useBurst ? 0.5f : 1f;
		transform.localEulerAngles = new Vector3 (0f, 0f, UnityEngine.Random.Range (0f, 360f));
		PlayEffects ();
		CameraController.ShakeCamera (0.15f);
    }
	private void FixedUpdate()
	{
		if (destroyQueued || !burstStarted)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval (hitStopwatchID))
		{
			case StopwatchState.Running:
				attackCol.enabled = true;
                break;
			case StopwatchState.Ready:
				attackCol.enabled = false;
				burstEffect.Emit (emitCount);
				PlayEffects ();
                break;
			case StopwatchState.Done:
				// The burst effect is unparented so that it is destroyed on its own half-second
				// timer, apart from this object.
				burstEffect.transform.SetParent (null);
				Destroy (burstEffect.gameObject, 0.5f);
				EndAttack ();
                break;
        }
    }
	public override void EndAttack()
	{
		if (useBurst && !burstStarted)
		{
			CameraController.ShakeCamera (0.25f);
			burstStarted = true;
			hitStopwatchID = ChaosStopwatch.Begin (hitInterval, useInterval: true, intervalTime: hitInterval, totalIntervals: hitCount);
			burstEffect.Emit (emitCount);
			PlayEffects ();
			attackCol.enabled = false;
			attack.transform.localScale *= 1.125f;
			attack.ChangeAttackInfoLevel (4);
			useAnimTime = false;
			useLifeTime = true;
			// Example: the defaults give 3 × 0.15 + 0.5 = 0.95 seconds; level 3 gives 5 × 0.125 +
			// 0.5 = 1.125 seconds.
			lifeStopwatchID = ChaosStopwatch.Begin (hitInterval * hitCount + 0.5f, useInterval: false, totalIntervals: 0);
        }
		else
		{
			// This branch is reached without burst or on the second call; destroyQueued then stops
			// FixedUpdate.
			destroyQueued = true;
			base.EndAttack ();
        }
    }
	private void PlayEffects()
	{
		ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
		particleEffect.Emit (particleCount: 8, position: transform.position, overrides: ParticleEffectOverrides.Radius0p5, followTransform: null);
		SoundManager.PlayAudioWithDistance ("LightningBurst", transform.position, overridePitch: UnityEngine.Random.Range (0.85f, 1.15f));
    }
}
