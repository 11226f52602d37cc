/*
 * Keeps an ice barrier pinned to a target transform. Start plays a forming animation and icicle
 * effect, and Update switches to idle once formTime has passed. Losing the target or calling
 * DestroyBarrier plays a break animation, particles and a sound, and the object is destroyed once
 * destroyStopwatch stops running.
 */
using UnityEngine;

public class IceBarrier : MonoBehaviour
{
	private static GameObject prefab;

	/// <summary>
	/// Loaded from the bundle on first access, then cached for all instances.
	/// </summary>
	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/IceBarrier.prefab"));

	private Animator anim;

	[HideInInspector]
	public Transform followTrans;

	[HideInInspector]
	public float formTime = 1f;

	private ChaosQuickStopwatch destroyStopwatch = new ChaosQuickStopwatch(0.3f);

	private int formStopwatchID;

	private bool finishedForming;

	private bool destroyQueued;

	private IcicleFormEffect icicleFormEffect;

	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	private void Start()
	{
		if (followTrans == null)
		{
			DestroyBarrier();
			return;
		}
		anim.Play("Form", -1, 0f);
		icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
		icicleFormEffect.Play(15, -1f, -1f, -1f, followTrans);
		formStopwatchID = ChaosStopwatch.Begin(formTime);
		finishedForming = false;
	}

	private void Update()
	{
		// While destruction is queued, forming is skipped.
		if (destroyQueued)
		{
			if (!destroyStopwatch.IsRunning && base.gameObject != null)
			{
				Object.Destroy(base.gameObject);
			}
			return;
		}
		if (!finishedForming && ChaosStopwatch.Check(formStopwatchID))
		{
			finishedForming = true;
			anim.Play("Idle");
			icicleFormEffect.Stop();
			// Cleared so that DestroyBarrier does not stop an effect that was already stopped.
			icicleFormEffect = null;
		}
	}

	/// <summary>
	/// Runs after Update so the barrier uses the target's position for this frame.
	/// </summary>
	private void LateUpdate()
	{
		if (!destroyQueued)
		{
			if (followTrans == null)
			{
				DestroyBarrier();
			}
			else
			{
				base.transform.position = followTrans.position;
			}
		}
	}

	public void DestroyBarrier()
	{
		destroyQueued = true;
		destroyStopwatch.IsRunning = true;
		// Null after forming has finished, or when Start found no target.
		if (icicleFormEffect != null)
		{
			icicleFormEffect.Stop();
		}
		anim.Play("Break", -1, 0f);
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, base.transform.position);
		SoundManager.PlayAudioWithDistance("Shatter", base.transform.position);
	}
}
