/*
 * Drops a fire bomb that arms after a short delay, hunts the nearest enemy and explodes on contact
 * or when its lifetime runs out. Initialize must run before Start, because Start reads lifeTime,
 * primeTime and blastRadius to size the range circle and start both stopwatches. Update handles
 * lifetime, priming and the target search, and FixedUpdate drives the accelerating chase once a
 * target exists. Detonate is the single exit: it bursts, stops the shared loop sound and destroys
 * the object.
 */
using System;
using UnityEngine;

public class MagmaBomb : MonoBehaviour
{
	private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(1f);

	private string skillCategory = string.Empty;

	private string skillID = string.Empty;

	/// <summary>
	/// These bounds set the chase speed range shared by all bombs: speed ramps from 5 to 15.
	/// </summary>
	private static float minSpeed = 5f;

	private static float maxSpeed = 15f;

	private float moveLerpValue;

	private bool moveCompleted;

	private float lifeTime = 2.5f;

	private float primeTime = 0.5f;

	private float blastRadius = 2.5f;

	private static GameObject _prefab;

	public Animator anim;

	private int lifeStopwatchID;

	private int primeStopwatchID;

	private bool primed;

	private bool detonated;

	public SpriteRenderer circleSprite;

	private ChaosQuickStopwatch targetStopwatch = new ChaosQuickStopwatch(0.25f);

	private Entity currentEntity;

	private TargetInfo currentInfo;

	private Vector2 currentPosition;

	public Movement movement;

	/// <summary>
	/// This is static, so all bombs share one burning loop; any bomb's Detonate stops it, and
	/// another live bomb restarts it on its next Update.
	/// </summary>
	private static AudioSource burnAudio;

	public static GameObject Prefab
	{
		get
		{
			if (MagmaBomb._prefab == null)
			{
				MagmaBomb._prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MagmaBomb.prefab");
			}
			return MagmaBomb._prefab;
		}
	}

	public void Initialize(string givenCat, string givenID, bool isEmp)
	{
		skillCategory = givenCat;
		skillID = givenID;
		// Empowered bombs last longer (4 s), arm faster (0.3 s) and blast wider (3 units).
		if (isEmp)
		{
			lifeTime = 4f;
			primeTime = 0.3f;
			blastRadius = 3f;
		}
	}

	private void Start()
	{
		// The circle scale is a quarter of the radius: 2.5 gives 0.625, and 3 gives 0.75.
		circleSprite.transform.localScale = new Vector3(blastRadius * 0.25f, blastRadius * 0.25f, 1f);
		lifeStopwatchID = ChaosStopwatch.Begin(lifeTime, false, 0f, 0, 0);
		primeStopwatchID = ChaosStopwatch.Begin(primeTime, false, 0f, 0, 0);
		// Unsyncing current from max lets the current speed start at 5 while the cap stays 15.
		movement.moveSpeedStat.syncCurrentToModMax = false;
		movement.moveSpeedStat.ModifiedValue = MagmaBomb.maxSpeed;
		movement.moveSpeedStat.CurrentValue = MagmaBomb.minSpeed;
		SoundManager.PlayAudioWithDistance("FlameCast", new Vector2?(base.transform.position), null, 24f, -1f, 1f, false);
	}

	private void Update()
	{
		if (detonated)
		{
			return;
		}
		// Lifetime is checked first, so a bomb explodes at lifeTime even if it never armed or
		// found a target.
		if (ChaosStopwatch.Check(lifeStopwatchID))
		{
			Detonate();
			return;
		}
		if (!primed)
		{
			if (!ChaosStopwatch.Check(primeStopwatchID))
			{
				return;
			}
			primed = true;
			anim.Play("Idle", -1, 0f);
			currentPosition = base.transform.position;
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(8), new Vector3?(currentPosition + Vector2.up * 1.5f), null, default(Vector3?), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(new int?(3), new Vector3?(currentPosition + Vector2.up * 2f), null, default(Vector3?), 0f, default(float?), null);
			PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(new int?(10), new Vector3?(currentPosition + Vector2.up), ParticleEffectOverrides.Radius0p1, default(Vector3?), 0f, default(float?), null);
			SoundManager.PlayAudioWithDistance("IgnitionOrbForm", new Vector2?(currentPosition), null, 24f, -1f, 1f, false);
		}
		HandleAudio(true);
		// Searching only while targetStopwatch is not running limits lookups to one per 0.25 s;
		// the search range is blastRadius plus one unit.
		if (currentEntity == null && !targetStopwatch.IsRunning)
		{
			targetStopwatch.IsRunning = true;
			currentInfo = Entity.GetClosestTarget(GameController.enemies, base.transform.position, blastRadius + 1f, false, null, null, true, 0);
			if (currentInfo != null)
			{
				currentEntity = currentInfo.entity;
				// Hiding the circle marks that the bomb is chasing; the circle shows again while
				// no enemy is in range.
				circleSprite.enabled = false;
				movement.moveSpeedStat.CurrentValue = MagmaBomb.minSpeed;
				moveStopwatch.IsRunning = true;
				moveCompleted = false;
			}
			else
			{
				circleSprite.enabled = true;
			}
		}
	}

	private void FixedUpdate()
	{
		if (detonated || !primed || currentEntity == null)
		{
			return;
		}
		// A true result from MoveToTarget toward the target's position ends the chase in an
		// explosion.
		if (movement.MoveToTarget(currentEntity.transform.position, 1f, 0f, false, true))
		{
			Detonate();
		}
		else if (!moveCompleted)
		{
			moveLerpValue = moveStopwatch.TimePercentage;
			// Speed follows the square of the 1 s move stopwatch fraction: at 0.5 it is 5 + 10 ×
			// 0.25 = 7.5. Once the fraction reaches 1 the ramp stops and speed stays at 15.
			movement.moveSpeedStat.CurrentValue = Mathf.Lerp(MagmaBomb.minSpeed, MagmaBomb.maxSpeed, Mathf.Pow(moveLerpValue, 2f));
			moveCompleted = (moveLerpValue >= 1f);
		}
	}

	private void HandleAudio(bool status = true)
	{
		if (status)
		{
			if (MagmaBomb.burnAudio == null || !MagmaBomb.burnAudio.isPlaying)
			{
				MagmaBomb.burnAudio = SoundManager.PlayAudioWithDistance("IgnitionOrbLoop", new Vector2?(base.transform.position), null, 24f, -1f, 1f, false);
			}
		}
		else if (MagmaBomb.burnAudio != null)
		{
			MagmaBomb.burnAudio.Stop();
			MagmaBomb.burnAudio = null;
		}
	}

	private void Detonate()
	{
		// This guard makes the burst, effects and destroy happen once per bomb.
		if (detonated)
		{
			return;
		}
		detonated = true;
		currentPosition = base.transform.position;
		FlameBurst.CreateBurst(currentPosition, skillCategory, skillID, 1, blastRadius, true);
		// The particle count scales with the radius: 8 × 2.5 = 20, and 8 × 3 = 24.
		PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(new int?((int)(8f * blastRadius)), new Vector3?(currentPosition), new ParticleSystemOverride
		{
			radius = blastRadius
		}, default(Vector3?), 0f, default(float?), null);
		PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(new int?(1), new Vector3?(currentPosition), null, default(Vector3?), 0f, default(float?), null);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(5), new Vector3?(currentPosition + Vector2.up), null, default(Vector3?), 0f, default(float?), null);
		CameraController.ShakeCamera(0.2f, false);
		HandleAudio(false);
		SoundManager.PlayWithDistAndSPR("FireBlast", currentPosition, 1f);
		if (base.gameObject != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
