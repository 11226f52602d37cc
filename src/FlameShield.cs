/*
 * Creates a timed flame ring that follows followTrans and pulses its attack collider. It tears
 * itself down when the duration runs out, when the followed transform is gone, or when
 * parentEntity enters a Dead state. Teardown hides the ring, emits smoke, stops the looping audio
 * and destroys the object one second later. If SetBurstVars was called, teardown also spawns a
 * FlameBurst.
 */
using Chaos;
using System;
using UnityEngine;
using UnityEngine.Events;

public class FlameShield : MonoBehaviour
{
	private static GameObject prefab;

	[HideInInspector]
	public Attack attack;

	private Collider2D atkCollider;

	private bool atkFlipped;

	private ParticleSystem fireSys;

	private Animator anim;

	/// <summary>
	/// Paces the collider pulsing in FixedUpdate at 0.2 s.
	/// </summary>
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.2f);

	[HideInInspector]
	public float duration = 3f;

	[HideInInspector]
	public Transform followTrans;

	private string burstCategory = string.Empty;

	private string burstID = string.Empty;

	private int burstLevel = 1;

	private float burstScale = 1f;

	private int durationStopwatchID;

	private bool destroyQueued;

	private bool burstOnReset;

	public Entity parentEntity;

	private AudioSource audioSource;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/FlameShield.prefab"));

	private void Awake()
	{
		attack = base.transform.Find("Attack").GetComponent<Attack>();
		atkCollider = attack.transform.GetComponent<Collider2D>();
		fireSys = base.transform.Find("FireEmitter").GetComponent<ParticleSystem>();
		anim = base.transform.GetComponent<Animator>();
	}

	private void Start()
	{
		SoundManager.PlayAudioWithDistance("FlameLight", base.transform.position, null, 24f);
		// duration is read here, so callers must set it before the first frame after
		// instantiation.
		durationStopwatchID = ChaosStopwatch.Begin(duration);
		destroyQueued = false;
		PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(30, base.transform.position, ParticleEffectOverrides.Radius0p75);
	}

	private void Update()
	{
		// Once teardown is queued, Update does nothing more, so the effects and the delayed
		// Destroy happen only once.
		if (destroyQueued)
		{
			return;
		}
		// Any one of these conditions ends the shield: duration elapsed, followed transform
		// destroyed, or a parent whose current state name contains Dead.
		if (ChaosStopwatch.Check(durationStopwatchID) || followTrans == null || (parentEntity != null && parentEntity.fsm.currentStateName.Contains("Dead")))
		{
			destroyQueued = true;
			UnityEngine.Object.Destroy(base.gameObject, 1f);
			attack.gameObject.SetActive(value: false);
			fireSys.Stop();
			anim.Play("Hidden");
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, base.transform.position);
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(2, base.transform.position + Vector3.right);
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(2, base.transform.position + Vector3.left);
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(2, base.transform.position + Vector3.up);
			PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(10, base.transform.position, ParticleEffectOverrides.Radius0p25);
			if (burstOnReset)
			{
				FlameBurst.CreateBurst(base.transform.position, burstCategory, burstID, burstLevel, burstScale);
				SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", base.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			}
		}
		// On the frame teardown is queued, this call stops the loop, because later frames return
		// early.
		HandleAudio();
	}

	private void FixedUpdate()
	{
		if (followTrans != null)
		{
			base.transform.position = followTrans.position;
		}
		// Each time the quick stopwatch is not running, the stopwatch is restarted and the
		// collider is switched off for one physics step. It is switched back on in the next step.
		if (atkFlipped)
		{
			atkFlipped = false;
			atkCollider.enabled = true;
		}
		else if (!atkStopwatch.IsRunning)
		{
			atkStopwatch.IsRunning = true;
			atkFlipped = true;
			atkCollider.enabled = false;
		}
	}

	private void HandleAudio()
	{
		if (destroyQueued)
		{
			if (audioSource != null)
			{
				audioSource.Stop();
			}
		}
		else if (audioSource == null || !audioSource.isPlaying)
		{
			// Starts the fire loop again whenever it is missing or has stopped playing.
			audioSource = SoundManager.PlayAudioWithDistance("FireWallLoop", null, base.transform);
		}
	}

	public void SetBurstVars(string givenCategory, string givenID, int givenLevel, float givenScale)
	{
		// Turns on the burst for teardown and stores its parameters for FlameBurst.CreateBurst.
		burstOnReset = true;
		burstCategory = givenCategory;
		burstID = givenID;
		burstLevel = givenLevel;
		burstScale = givenScale;
	}

	public void Stop()
	{
		ChaosStopwatch.Stop(durationStopwatchID);
	}
}
