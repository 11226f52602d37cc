/*
 * Drives a lightning beam from this object to targetTrans. Each LateUpdate it follows followTrans,
 * stretches the hit box and particle line over the gap, and keeps a looping sound going. A
 * 10-second lifetime, checked in FixedUpdate, ends it through Reset, which stops emission,
 * disables the hit box, scatters hit particles along the line and destroys the object one second
 * later.
 */
using UnityEngine;

public class LightningChain : MonoBehaviour 
{
	private static GameObject prefab;
	public ParticleSystem emitter;
	private ParticleSystem.EmissionModule emitMod;
	private ParticleSystem.ShapeModule shapeMod;
	public Attack attack;
	public BoxCollider2D attackCollider;
	public Transform followTrans;
	public Transform targetTrans;
	private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(10f);
	private bool destroyQueued;
	private float attackWidth = 0.8f;
	private float attackDist;
	private float halfDist;
	private Vector2 attackVector;
	private Vector2 localPos;
	private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.125f);
	private AudioSource loopAudio;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/LightningChain.prefab"));
		}
	}
	private static float startOffset = 0.75f;
	private void Awake()
	{
		emitMod = emitter.emission;
		shapeMod = emitter.shape;
		localPos = Vector2.zero;
	}
	private void Start()
	{
		lifeStopwatch.IsRunning = true;
		attackCollider.enabled = true;
    }
	private void FixedUpdate()
	{
		if (destroyQueued)
		{
			return;
		}
		if (!lifeStopwatch.IsRunning)
		{
			Reset ();
		}
    }
	private void LateUpdate()
	{
		if (destroyQueued)
		{
			return;
		}
		if (followTrans != null)
		{
			transform.position = followTrans.position;
		}
		if (targetTrans != null)
		{
			SetAttack ();
		}
		if (!audioStopwatch.IsRunning)
		{
			audioStopwatch.IsRunning = true;
			// A new loop source is fetched if none is held or the held one now carries another
			// clip; otherwise the same source is restarted every 0.125 seconds.
			if (loopAudio == null || loopAudio.clip.name != "BallLightningLoop")
			{
				loopAudio = SoundManager.PlayWithDistAndSPR ("BallLightningLoop", transform.position);
			}
			else
			{
				loopAudio.Play ();
            }
        }
	}
	private void SetAttack()
	{
		attackVector = targetTrans.position - transform.position;
		attackDist = attackVector.magnitude;
		attackVector.Normalize ();
		transform.localEulerAngles = Globals.GetRotationVector (attackVector);
		attack.knockbackOverwriteVector = attackVector;
		// Example: a target 4 units away gives a 0.8 by 4 collider offset 2 along local y, the
		// emitter at local y 2.75, 200 particles per second and a shape radius of 1.25.
		halfDist = attackDist * 0.5f;
		attackCollider.size = new Vector2 (attackWidth, attackDist);
		attackCollider.offset = new Vector2 (0f, halfDist);
		localPos.y = halfDist + startOffset;
		emitter.transform.localPosition = localPos;
		emitMod.rateOverTime = attackDist * 50f;
		shapeMod.radius = halfDist - startOffset;
	}
	public void Reset()
	{
		// destroyQueued makes Reset run once, and it also makes FixedUpdate and LateUpdate return
		// early.
		if (destroyQueued)
		{
			return;
		}
		destroyQueued = true;
		emitter.Stop ();
		attackCollider.enabled = false;
		EmitLineBurst (4);
		Destroy (gameObject, 1f);
    }
	public void EmitLineBurst(int givenCount = 4)
	{
		SoundManager.PlayWithDistAndSPR ("Shockwave", transform.position);
		ParticleEffect particleEffect = PoolManager.GetPoolItem<ParticleEffect> ("LightningHitEffect");
		Vector2 startPoint = transform.position;
		Vector2 endPoint = (Vector2)(targetTrans == null ? transform.position : targetTrans.position);
		// Particles go at seven points, 1/8 to 7/8 of the way along the line, so neither end gets
		// any; with no target every point is this object's position.
		for (int i = 1; i < 8; i++)
		{
			particleEffect.Emit (particleCount: givenCount, position: Vector2.Lerp (startPoint, endPoint, i * 0.125f));
		}
    }
}
