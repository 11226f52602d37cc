/*
 * A stationary storm area whose collider pulses on an interval stopwatch. The collider is enabled
 * on each ready tick and disabled while the stopwatch runs between ticks. Start schedules enough
 * ticks to span attackDuration. The first non-destructible hit restarts the schedule with a fixed
 * count. After such a hit, the final tick raises the attack level. When the stopwatch is done, the
 * storm dissipates, stops its particles and audio, and is destroyed after a second. StopStorm ends
 * the stopwatch so that this same teardown runs.
 */
using UnityEngine;

public class ChaosCircle : MonoBehaviour
{
	private static GameObject prefab;

	[HideInInspector]
	public Animator anim;

	[HideInInspector]
	public Attack attack;

	private Collider2D attackCollider;

	private ParticleSystem chaosEmitter;

	[HideInInspector]
	public bool attackComplete;

	private bool targetHit;

	public float attackDuration = 0.75f;

	public float hitInterval = 0.125f;

	/// <summary>
	/// Starts at -1 until Start begins the first schedule.
	/// </summary>
	private int hitStopwatchID = -1;

	public int maxHitCount = 6;

	private AudioSource stormAudio;

	[HideInInspector]
	public int finalAttackLevel = 1;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosCircle.prefab"));

	private void Awake()
	{
		anim = GetComponent<Animator>();
		Transform transform = base.transform.Find("AttackBox");
		attack = transform.GetComponent<Attack>();
		attackCollider = transform.GetComponent<Collider2D>();
		attack.entityCollisionEventHandlers -= OnTargetHit;
		attack.entityCollisionEventHandlers += OnTargetHit;
		chaosEmitter = base.transform.Find("ChaosEmitter").GetComponent<ParticleSystem>();
	}

	private void Start()
	{
		// The first tick comes with no delay; 0.75 / 0.125 gives 6 ticks.
		hitStopwatchID = ChaosStopwatch.Begin(0f, useInterval: true, hitInterval, Mathf.CeilToInt(attackDuration / hitInterval));
		SoundManager.PlayAudioWithDistance("ChaosStormStart", base.transform.position, null, 24f);
	}

	private void FixedUpdate()
	{
		if (attackComplete)
		{
			return;
		}
		HandleAudio();
		switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
		{
		case StopwatchState.Running:
			attackCollider.enabled = false;
			break;
		case StopwatchState.Ready:
			// Zero remaining intervals marks the final tick.
			if (targetHit && ChaosStopwatch.GetRemainingIntervals(hitStopwatchID) == 0)
			{
				attack.ChangeAttackInfoLevel(finalAttackLevel);
			}
			attackCollider.enabled = true;
			break;
		case StopwatchState.Done:
			attackCollider.enabled = false;
			attack.entityCollisionEventHandlers -= OnTargetHit;
			attackComplete = true;
			anim.Play("Dissipate");
			chaosEmitter.Stop();
			Object.Destroy(base.gameObject, 1f);
			HandleAudio(status: false);
			SoundManager.PlayAudioWithDistance("ChaosStormEnd", base.transform.position, null, 24f);
			break;
		}
	}

	private void OnTargetHit(Entity givenEnt)
	{
		if (!targetHit && !(givenEnt == null) && !(givenEnt is Destructible))
		{
			targetHit = true;
			// The landed hit counts as one, so with 6 there are 5 more ticks, each one interval
			// apart.
			hitStopwatchID = ChaosStopwatch.Begin(hitInterval, useInterval: true, hitInterval, maxHitCount - 1);
		}
	}

	public void StopStorm()
	{
		ChaosStopwatch.Stop(hitStopwatchID);
	}

	/// <summary>
	/// Unlike the beam, each storm has its own loop source. Passing true restarts the loop if it is
	/// missing or has ended.
	/// </summary>
	private void HandleAudio(bool status = true)
	{
		if (status)
		{
			if (stormAudio == null || !stormAudio.isPlaying)
			{
				stormAudio = SoundManager.PlayAudioWithDistance("ChaosStormLoop", base.transform.position, null, 24f);
			}
		}
		else if (stormAudio != null)
		{
			stormAudio.Stop();
			stormAudio = null;
		}
	}
}
