/*
 * A drill effect with a regular and a mega variant chosen by isMega, which selects animations,
 * particle counts and debris settings. Start plays the spawn effects and drill sound, and
 * FixedUpdate keeps it at followTransform plus followOffset. StartInterval begins a repeating
 * stopwatch that FixedUpdate uses to pulse the attack box until the cycles end and the drill drops
 * to idle. Reset emits a burst of debris, stops the sound and destroys the drill. isMega,
 * followTransform and followOffset need setting before Start for the matching variant and spawn
 * position.
 */
using UnityEngine;

public class EarthDrill : MonoBehaviour
{
	private static GameObject prefab;
	/// <summary>
	/// Lazily built and shared by every drill, so editing a returned object changes it for all
	/// drills.
	/// </summary>
	private static ParticleSystemOverride _debrisEffectSettings;
	private static ParticleSystemOverride _megaDebrisEffectSettings;

	private RockDebrisEmitter rockDebrisEffect;
	[HideInInspector] public Rigidbody2D rigidbody2D;
	[HideInInspector] public Animator anim;
	[HideInInspector] public Attack attack;
	[HideInInspector] public SortSpriteLayer spriteSorter;

	// --- SET BY CODE ---
	public Transform followTransform;
	public Vector3 followOffset;

	public int hitCount = 5;
	public float hitInterval = 0.125f;
	private AudioSource drillAudio;
	[HideInInspector] public bool hitIntervalRunning;
	private int hitStopwatchID;
	[HideInInspector] public bool isMega;

	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthDrill.prefab")); } }

	public static ParticleSystemOverride DebrisEffectSettings
	{
		get
		{
			// Built on first access and reused afterwards.
			if (_debrisEffectSettings == null)
			{
				_debrisEffectSettings = new ParticleSystemOverride();
				_debrisEffectSettings.radius = 1.5f;
				_debrisEffectSettings.startLifetime = 0.6f;
				_debrisEffectSettings.startSpeed = 7f;
				_debrisEffectSettings.emissionRate = 20;
			}

			return _debrisEffectSettings;
		}
	}

	public static ParticleSystemOverride MegaDebrisEffectSettings
	{
		get
		{
			// Larger radius, speed and emission rate than the regular settings.
			if (_megaDebrisEffectSettings == null)
			{
				_megaDebrisEffectSettings = new ParticleSystemOverride();
				_megaDebrisEffectSettings.radius = 2.25f;
				_megaDebrisEffectSettings.startLifetime = 0.6f;
				_megaDebrisEffectSettings.startSpeed = 8f;
				_megaDebrisEffectSettings.emissionRate = 28;
			}

			return _megaDebrisEffectSettings;
		}
	}

	public void Awake()
	{
		anim = GetComponent<Animator>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		spriteSorter = transform.Find("Sprite").GetComponent<SortSpriteLayer>();
	}

	public void Start()
	{
		if (isMega)
		{
			anim.Play("MegaSpawn", -1, 0.0f);
			// The mega rock-forming burst is shifted three quarters of the way along the follow
			// offset.
			PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(24, transform.position + (followOffset * 0.75f), RockFormEffect.MedSettings);
			rockDebrisEffect = PoolManager.GetPoolItem<RockDebrisEmitter>();
			// The debris effect is kept so Deactivate and Reset can stop it later.
			rockDebrisEffect.PlaySingle(7f, transform.position, MegaDebrisEffectSettings, 5, transform);
		}
		else
		{
			anim.Play("Spawn", -1, 0.0f);
			PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(10, transform.position, RockFormEffect.MedSettings);
			rockDebrisEffect = PoolManager.GetPoolItem<RockDebrisEmitter>();
			rockDebrisEffect.PlaySingle(5f, transform.position, DebrisEffectSettings, 5, transform);
		}

		// drillAudio is null on a first Start; when it is still playing, no second drill sound is
		// started.
		if (drillAudio == null || !drillAudio.isPlaying)
		{
			drillAudio = SoundManager.PlayAudioWithDistance("Drill", transform.position);
		}
	}

	public void Activate()
	{
		if (isMega)
		{
			anim.Play("MegaSpin", -1, 0);
		}
		else
		{
			anim.Play("Spin", -1, 0);
		}
	}

	public void Deactivate()
	{
		if (isMega)
		{
			anim.Play("MegaIdle", -1, 0);
		}
		else
		{
			anim.Play("Idle", -1, 0);
		}

		// Stops the looping debris whenever the drill goes idle, including when the hit cycles
		// finish.
		if (rockDebrisEffect != null) { rockDebrisEffect.Stop(); }
	}

	public void StartInterval()
	{
		hitIntervalRunning = true;
		// Passes hitInterval and hitCount to the stopwatch; FixedUpdate polls the returned ID
		// while hitIntervalRunning is true.
		hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
	}

	private void FixedUpdate()
	{
		if (followTransform != null)
		{
			// Following runs every physics step, whether or not hit cycles are running.
			transform.position = followTransform.position + followOffset;
		}

		if (hitIntervalRunning)
		{
			// Running turns the attack box on and Ready turns it off, so each interval yields a
			// separate hit. Done idles the drill, ends the polling and leaves the box switched on.
			switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
			{
				case StopwatchState.Running:
					attack.gameObject.SetActive(true);
					break;
				case StopwatchState.Ready:
					attack.gameObject.SetActive(false);
					break;
				case StopwatchState.Done:
					Deactivate();
					hitIntervalRunning = false;
					attack.gameObject.SetActive(true);
					break;
			}
		}
	}

	public void Reset()
	{
		Vector3 spawnLocation;

		if (isMega)
		{
			// The mega debris burst is placed a quarter of the way along the follow offset.
			spawnLocation = transform.position + (followOffset * 0.25f);
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(8, spawnLocation, RockDebrisEmitter.MedCircleExplosionOverride);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(6, spawnLocation, RockDebrisEmitter.MedCircleExplosionOverride);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, spawnLocation, RockDebrisEmitter.MedCircleExplosionOverride);
		}
		else
		{
			spawnLocation = transform.position + spriteSorter.transform.TransformPoint(Vector3.up).normalized;
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(6, spawnLocation, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, spawnLocation, RockDebrisEmitter.SmallCircleExplosionOverride);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(1, spawnLocation, RockDebrisEmitter.SmallCircleExplosionOverride);
		}

		// Returns the animation to idle and stops the debris before the object is destroyed.
		Deactivate();

		// A drill sound still playing is stopped before the break sounds start.
		if (drillAudio != null && drillAudio.isPlaying)
		{
			drillAudio.Stop();
		}

		SoundManager.PlayAudioWithDistance("EarthPebble", spawnLocation);
		SoundManager.PlayAudioWithDistance("RockExplode", spawnLocation);
		PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(4, 0f, -1f, -1f, -1f, transform.position);

		if (rockDebrisEffect != null) { rockDebrisEffect.Stop(); }

		Destroy(this.gameObject);
	}

	public void PlayFormAudio()
	{
		SoundManager.PlayAudioWithDistance("RockFormShort", (Vector2)transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
	}
}
