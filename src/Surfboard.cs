/*
 * Runs an ice surfboard attack that Create spawns and configures. With a spawn delay, a first hit
 * stopwatch runs spawnMaxHitCount intervals before Surf starts a second stopwatch with
 * maxHitCount; without a delay, Surf starts at once. In FixedUpdate, a running stopwatch keeps the
 * collider on with knockback along atkVec. Each ready tick turns the collider off and emits an ice
 * burst. Done either begins surfing or destroys the board.
 */
using UnityEngine;

public class Surfboard : MonoBehaviour
{
	private static GameObject prefab;
	private static ParticleSystemOverride _iceEffectOverride;
	private float spawnDelay = 0f;
	public Attack attack;
	public SpriteRenderer spriteRenderer;
	public SpriteRenderer shadowRenderer;
	public ParticleSystem frostEmitter0;
	public ParticleSystem frostEmitter1;
	public FollowTransform followScript;
	private ChaosQuickStopwatch spawnTimer = new ChaosQuickStopwatch(0f);
	public Animator anim;
	public Vector2 atkVec;
	private float hitDelay = 1f;
	private int hitStopwatchID = -1;
	private int maxHitCount = 1;
	private int spawnMaxHitCount = 1;
	private bool surfStarted;
	private bool destroyQueued;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Surfboard.prefab"));

	/// <summary>
	/// Built once and shared by the ice bursts of every board.
	/// </summary>
	public static ParticleSystemOverride IceEffectOverride
	{
		get
		{
			if (_iceEffectOverride == null)
			{
				_iceEffectOverride = new ParticleSystemOverride
				{
					startLifetime = 0.66f,
					sortingLayer = "Shadow"
				};
			}
			return _iceEffectOverride;
		}
	}

	private void Start()
	{
		if (spawnDelay > 0f)
		{
			spawnTimer.SetDelay(spawnDelay);
			spawnTimer.IsRunning = true;
			hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, spawnMaxHitCount);
		}
		else
		{
			Surf();
		}
	}

	private void Update()
	{
		// Rotation follows atkVec only after the spawn timer stops and before destruction begins.
		if (!spawnTimer.IsRunning && !destroyQueued)
		{
			base.transform.localEulerAngles = Globals.GetRotationVector(atkVec);
		}
	}

	private void FixedUpdate()
	{
		if (destroyQueued)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
		{
		case StopwatchState.Running:
			attack.collider.enabled = true;
			attack.knockbackOverwriteVector = atkVec;
			break;
		case StopwatchState.Ready:
			attack.collider.enabled = false;
			PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(12, base.transform.position, IceEffectOverride);
			break;
		case StopwatchState.Done:
			// The same Done state ends both phases, and surfStarted tells the spawn phase apart
			// from the surf phase.
			if (!surfStarted)
			{
				Surf();
			}
			else
			{
				DestroySurfboard();
			}
			break;
		}
	}

	private void Surf()
	{
		surfStarted = true;
		hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
		anim.Play("Idle");
	}

	public static Surfboard Create(Vector3 spawnPos, string skillCategory, string skillID, int skillLevel = 1, float hitDelay = 1f, float spawnDelay = 0f, int spawnMaxHitCount = 1, int maxHitCount = 1, Vector2 atkVec = default(Vector2), Transform followTrans = null)
	{
		// Unity calls Start after this method returns, so the spawnDelay, hitDelay and hit counts
		// set here are the values Start and Surf use.
		Surfboard surfboard = Globals.ChaosInst<Surfboard>(Prefab, null, spawnPos, Globals.GetRotationQuaternion(atkVec));
		surfboard.attack.SetAttackInfo(skillCategory, skillID, skillLevel, false);
		surfboard.spawnMaxHitCount = spawnMaxHitCount;
		surfboard.maxHitCount = maxHitCount;
		surfboard.hitDelay = hitDelay;
		surfboard.spawnDelay = spawnDelay;
		surfboard.atkVec = atkVec;
		surfboard.followScript.followTransform = followTrans;
		return surfboard;
	}

	public void DestroySurfboard()
	{
		// A second call does nothing. Renderers and emitters stop at once, while the object stays
		// alive for 1 s more during the burst and sound.
		if (!destroyQueued)
		{
			destroyQueued = true;
			attack.enabled = false;
			spriteRenderer.enabled = false;
			shadowRenderer.enabled = false;
			frostEmitter0.Stop();
			frostEmitter1.Stop();
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, base.transform.position);
			SoundManager.PlayAudioWithDistance("IceExplode", base.transform.position);
			Object.Destroy(base.gameObject, 1f);
		}
	}
}
