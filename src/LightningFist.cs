/*
 * A lightning fist that can track followTrans at an offset, then on Activate plays its attack
 * animation and deals timed hits. StartMovement reverses and stretches followOffset once, so
 * FixedUpdate slides the fist across over the 0.0625-second move stopwatch. After activation,
 * FixedUpdate drops one LightningBurst once that stopwatch is no longer running, then follows the
 * hit stopwatch, toggling the collider until it is done. Disable is reached from the finished hit
 * stopwatch or from the 5-second lifetime. It hides the fist, emits a final burst and destroys the
 * object two seconds later.
 */
using UnityEngine;

public class LightningFist : MonoBehaviour 
{
	private static GameObject prefab;
	public Light light;
	public Animator anim;
	public bool isEmpowered;
	public bool isUltimate;
	public ParticleEffect ultEffect;
	public Rigidbody2D rigidbody2D;
	[HideInInspector]
	public Transform followTrans;
	[HideInInspector]
	public Vector3 followOffset;
	public Attack attack;
	public Collider2D atkCollider;
	public SpriteRenderer spriteRenderer;
	public ParticleSystem lightPartSys;
	private ParticleSystem.ShapeModule shapeMod;
	[HideInInspector]
	public int maxHitCount = 2;
	[HideInInspector]
	public float hitInterval = 0.0625f;
	private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5f);
	private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.0625f);
	private bool moveStarted;
	private bool burstPlayed;
	private int hitStopwatchID;
	private int ultSpawnStopwatchID = -1;
	private float destroyDelay = 2f;
	public bool isChild;
	private bool isActivated;
	private bool destroyQueued;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/LightningFist.prefab");
			}
			return prefab;
        }
    }
	private void Start()
	{
		lifeStopwatch.IsRunning = true;
		SoundManager.PlayAudioWithDistance ("BallLightningEnd", transform.position, overridePitch: 0.8f);
	}
	private void FixedUpdate()
	{
		if (destroyQueued)
		{
			return;
		}
		if (!lifeStopwatch.IsRunning)
		{
			Disable ();
			return;
		}
		if (followTrans != null)
		{
			// The added offset grows from zero to followOffset as moveStopwatch.TimePercentage
			// goes from 0 to 1.
			transform.position = followTrans.position + Vector3.Lerp (Vector3.zero, followOffset, moveStopwatch.TimePercentage);
		}
		if (!isActivated)
		{
			return;
		}
		if (!burstPlayed && !moveStopwatch.IsRunning)
		{
			burstPlayed = true;
			Vector3 position = transform.position;
			// Ultimate outranks empowered: the scale is 3.5 for ultimate, 1.75 for empowered and
			// 1.25 otherwise.
			float scale = isUltimate ? 3.5f : isEmpowered ? 1.75f : 1.25f;
			LightningBurst.CreateBurst (position, givenScale: scale);
		}
		// Each interval keeps the collider on while running and turns it off with a sound and
		// particles when ready; Done ends the fist through Disable.
		switch (ChaosStopwatch.CheckInterval (hitStopwatchID))
		{
			case StopwatchState.Running:
				attack.collider.enabled = true;
                break;
			case StopwatchState.Ready:
				attack.collider.enabled = false;
				PlayEffects ();
                break;
			case StopwatchState.Done:
				Disable ();
                break;
        }
    }
	public void StartMovement()
	{
		if (moveStarted)
		{
			return;
		}
		moveStarted = true;
		moveStopwatch.IsRunning = true;
		// This runs once only: an offset of (1, 0) becomes (-1.5, 0), or (-2, 0) when empowered.
		followOffset *= -(isEmpowered ? 2f : 1.5f);
    }
	public void Activate()
	{
		isActivated = true;
		if (isUltimate)
		{
			anim.Play ("AttackUlt", -1, 0f);
			ultEffect.reqFollowTrans = true;
			ultEffect.Play (60f, followTransform: transform);
		}
		else if (isEmpowered)
		{
			anim.Play ("AttackLarge", -1, 0f);
		}
		else
		{
			anim.Play ("Attack", -1, 0f);
		}
		// The defaults give two hits 0.0625 seconds apart.
		hitStopwatchID = ChaosStopwatch.Begin (hitInterval, useInterval: true, intervalTime: hitInterval, totalIntervals: maxHitCount);
		attack.collider.enabled = true;
		if (lightPartSys != null)
		{
			shapeMod = lightPartSys.shape;
			shapeMod.radius = isEmpowered ? 2.25f : 1.4f;
			lightPartSys.Play ();
		}
		LightningBurst.CreateBurst (transform.position, givenScale: 2f);
		if (isUltimate)
		{
			ultSpawnStopwatchID = ChaosStopwatch.Begin (hitInterval, useInterval: true, intervalTime: hitInterval, totalIntervals: maxHitCount);
        }
		// A child fist skips the camera shake and the first sound and particles.
		if (!isChild)
		{
			CameraController.ShakeCamera (0.5f);
			PlayEffects ();
        }
    }
	public void Disable()
	{
		// destroyQueued makes Disable run once and also halts FixedUpdate.
		if (destroyQueued)
		{
			return;
		}
		destroyQueued = true;
		attack.collider.enabled = false;
		spriteRenderer.enabled = false;
		followTrans = null;
		// lightPartSys is checked for null here, as in Activate.
		if (lightPartSys != null)
		{
			lightPartSys.Stop ();
		}
		ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
		particleEffect.Emit (particleCount: 10, position: transform.position, overrides: ParticleEffectOverrides.RadiusOne, followTransform: null);
		Vector3 position = transform.position;
		// Unlike the burst in FixedUpdate, this one has no ultimate size.
		float scale = isEmpowered ? 1.75f : 1.25f;
		LightningBurst.CreateBurst (position, givenScale: scale);
		light.enabled = false;
		// The object stays for destroyDelay seconds after being hidden before it is destroyed.
		Destroy (gameObject, destroyDelay);
		ultEffect.Stop ();
	}
	private void PlayEffects()
	{
		SoundManager.PlayAudioWithDistance ("LightningBurst", transform.position, overridePitch: UnityEngine.Random.Range (0.85f, 1.15f));
		ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
		particleEffect.Emit (particleCount: 4, position: transform.position, overrides: ParticleEffectOverrides.Radius0p75, followTransform: null);
	}
}
