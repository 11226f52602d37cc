/*
 * A beam that starts thin, widens over a short timer, and lands repeated hits on an interval
 * stopwatch. The stopwatch is first set up to cover attackDuration, then restarted with a fixed
 * hit count once the beam strikes a non-destructible entity. Start captures the width set by the
 * spawner and subscribes the hit handler before the base setup runs. FixedUpdate grows the width
 * and keeps the lightning particles spanning from the origin to the tip. On the last interval the
 * beam widens once more and can raise its attack level. StopBeam scatters after-effect particles
 * along the beam, hides it and destroys it later. The loop audio lives in a static field, so every
 * instance shares it.
 */
using UnityEngine;

public class ChaosBeam : Beam
{
	private static GameObject prefab;

	[HideInInspector]
	public bool targetHit;

	private bool expandInProgress;

	private ParticleEffect afterEffectEmitter;

	private ParticleSystem lightningEmitter;

	/// <summary>
	/// Runs for 0.15 s and drives the width from baseWidth up to expandedWidth; FixedUpdate reads
	/// its TimePercentage.
	/// </summary>
	private ChaosQuickStopwatch expandStopwatch = new ChaosQuickStopwatch(0.15f);

	/// <summary>
	/// Replaced in Start by whatever beamThickness held beforehand, so the spawner's thickness
	/// becomes the width the beam grows to.
	/// </summary>
	private float expandedWidth = 1f;

	private float baseWidth = 0.125f;

	/// <summary>
	/// Static, so one loop source serves all beams, and stopping it from any beam silences the loop
	/// for all of them.
	/// </summary>
	private static AudioSource beamAudio;

	[HideInInspector]
	public float attackDuration = 10f;

	[HideInInspector]
	public int maxHitCount = 15;

	[HideInInspector]
	public int finalAttackLevel = 1;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosBeam.prefab"));

	public override void Awake()
	{
		base.Awake();
		afterEffectEmitter = base.transform.Find("AfterEffectEmitter").GetComponent<ParticleEffect>();
		lightningEmitter = base.transform.Find("ChaosEmitter").GetComponent<ParticleSystem>();
	}

	public override void Start()
	{
		// Starts with no delay and enough intervals to span attackDuration; with 0.75 and 0.125
		// this gives CeilToInt(6) = 6 intervals.
		hitStopwatchID = ChaosStopwatch.Begin(0f, useInterval: true, hitInterval, Mathf.CeilToInt(attackDuration / hitInterval));
		// Removing before adding keeps the handler from being registered twice.
		attack.entityCollisionEventHandlers -= OnTargetHit;
		attack.entityCollisionEventHandlers += OnTargetHit;
		base.Start();
		// Order matters: the spawner's thickness is saved as the target first, and the beam then
		// starts at 0.125.
		expandedWidth = beamThickness;
		beamThickness = baseWidth;
		expandStopwatch.IsRunning = true;
		expandInProgress = true;
		CameraController.ShakeCamera();
		SoundManager.PlayAudioWithDistance("ChaosBeamStart", base.transform.position, null, 24f);
	}

	public override void Update()
	{
		base.Update();
		if (beamActive)
		{
			HandleAudio();
		}
	}

	public override void FixedUpdate()
	{
		if (expandInProgress)
		{
			// Linear growth; with expandedWidth 2, halfway through the 0.15 s the width is 0.125 +
			// 1.875 × 0.5 = 1.0625.
			beamThickness = Mathf.Lerp(baseWidth, expandedWidth, expandStopwatch.TimePercentage);
			expandInProgress = expandStopwatch.IsRunning;
		}
		// The lightning box is centred on the midpoint, as tall as the beam and 65% of its width,
		// so the particles stay inside the beam.
		float beamLength = Vector2.Distance(base.transform.position, beamTipTrans.position);
		Vector3 position = (base.transform.position + beamTipTrans.position) * 0.5f;
		position = (base.transform.position + beamTipTrans.position) * 0.5f;
		lightningEmitter.transform.position = position;
		ParticleSystem.ShapeModule shape = lightningEmitter.shape;
		shape.box = new Vector3(beamThickness * 0.65f, beamLength, 1f);
		base.FixedUpdate();
	}

	private void OnDestroy()
	{
		HandleAudio(status: false);
	}

	public override void PlayOnReadyEffect()
	{
		// Only on the last remaining interval. Clearing expandInProgress stops FixedUpdate from
		// overwriting the 25% boost, so a width of 2 becomes 2.5.
		int remainingIntervals = ChaosStopwatch.GetRemainingIntervals(hitStopwatchID);
		if (remainingIntervals == 1)
		{
			expandInProgress = false;
			beamThickness = expandedWidth * 1.25f;
			if (targetHit)
			{
				attack.ChangeAttackInfoLevel(finalAttackLevel);
			}
		}
	}

	private void OnTargetHit(Entity givenEnt)
	{
		// Only the first hit on a non-null, non-destructible entity counts.
		if (!targetHit && !(givenEnt == null) && !(givenEnt is Destructible))
		{
			targetHit = true;
			// Replaces the duration-based schedule: the first tick comes after one interval,
			// followed by maxHitCount ticks in total. Unsubscribing keeps this to a single
			// restart.
			hitStopwatchID = ChaosStopwatch.Begin(hitInterval, useInterval: true, hitInterval, maxHitCount);
			attack.entityCollisionEventHandlers -= OnTargetHit;
		}
	}

	public void Hide()
	{
		beamActive = false;
		currentMaxRange = 0f;
		attackCollider.enabled = false;
		beamThickness = 0f;
		beamSprite.enabled = false;
		beamTipTrans.gameObject.SetActive(value: false);
		beamStartObj.SetActive(value: false);
	}

	public override void StopBeam()
	{
		// Measured before Hide zeroes the thickness, because the after-effect box uses the current
		// width.
		float beamLength = Vector2.Distance(base.transform.position, beamTipTrans.position);
		Vector3 position = (base.transform.position + beamTipTrans.position) * 0.5f;
		ParticleSystem.ShapeModule shape = afterEffectEmitter.effectEmitter.shape;
		shape.box = new Vector3(beamThickness * 0.66f, beamLength, 1f);
		// 2.5 particles per unit of length, truncated; a 16-unit beam gives 40.
		afterEffectEmitter.Emit((int)(2.5 * (double)beamLength), position);
		lightningEmitter.Stop();
		Hide();
		// The emitters are children of this object, so the delay keeps the emitted particles in
		// the scene for 1.5 s after the beam is hidden.
		Object.Destroy(base.gameObject, 1.5f);
		HandleAudio(status: false);
	}

	/// <summary>
	/// With true, this restarts the loop when there is none or it has finished; with false, it
	/// stops the loop and clears it.
	/// </summary>
	private void HandleAudio(bool status = true)
	{
		if (status)
		{
			if (beamAudio == null || !beamAudio.isPlaying)
			{
				beamAudio = SoundManager.PlayAudioWithDistance("ChaosBeamLoop", base.transform.position, null, 24f);
			}
		}
		else if (beamAudio != null)
		{
			beamAudio.Stop();
			beamAudio = null;
		}
	}
}
