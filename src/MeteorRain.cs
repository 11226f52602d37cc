/*
 * Plays one falling meteor and lands it when its animation finishes. SetSkillInfo must be called
 * before Start, which plays skillAnim. FixedUpdate then waits for AnimPlayed(1f) and deals a flame
 * burst of radius 1.5 with the given attack info, leaving a dark burn mark. It then either enables
 * the prebuilt particle object (reduced effects) or spawns full explosion effects, and destroys
 * the object a quarter second later.
 */
using System;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class MeteorRain : MonoBehaviour
{
	private static GameObject prefab;

	public Animator anim;

	public GameObject partSysObj;

	public SpriteRenderer sprite;

	private AttackInfo atkInfo;

	private Vector2 currentPosition;

	private bool destroyQueued;

	public bool useReducedEffects;

	private static ParticleSystemOverride burnOverride;

	private string skillAnim = string.Empty;

	public static GameObject Prefab
	{
		get
		{
			return MeteorRain.prefab ?? (MeteorRain.prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MeteorRain.prefab"));
		}
	}

	/// <summary>
	/// This override is built once and shared by every meteor: a short-lived, 75% opaque black tint
	/// for burn marks.
	/// </summary>
	public static ParticleSystemOverride BurnOverride
	{
		get
		{
			if (MeteorRain.burnOverride == null)
			{
				MeteorRain.burnOverride = new ParticleSystemOverride
				{
					startLifetime = 0.7f,
					startColor = new Color(0f, 0f, 0f, 0.75f)
				};
			}
			return MeteorRain.burnOverride;
		}
	}

	private void Start()
	{
		currentPosition = base.transform.position;
		anim.Play(skillAnim, -1, 0f);
	}

	private void FixedUpdate()
	{
		if (destroyQueued)
		{
			return;
		}
		if (anim.AnimPlayed(1f))
		{
			FlameBurst.CreateBurst(base.transform.position, atkInfo, 1.5f, false);
			PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(new int?(1), new Vector3?(currentPosition), MeteorRain.BurnOverride, default(Vector3?), 0f, default(float?), null);
			if (useReducedEffects)
			{
				partSysObj.SetActive(true);
			}
			else
			{
				FireExplosion.SpawnExplosion(currentPosition, 0.5f, 0.5f, 5, 5);
				PoolManager.GetPoolItem<FireBurst>().EmitDouble(new int?(3), new Vector3?(currentPosition), null, default(Vector3?), 0f, default(float?), default(ParticleSystem.MinMaxCurve?), default(ParticleSystem.MinMaxCurve?), default(ParticleSystem.MinMaxCurve?), default(ParticleSystem.MinMaxCurve?), false);
			}
			SoundManager.PlayWithDistAndSPR("CombustionWaveEnd", currentPosition, 1.2f);
			CameraController.ShakeCamera(0.05f, false);
			// Setting destroyQueued keeps the impact from repeating during the 0.25 s before
			// destruction.
			destroyQueued = true;
			UnityEngine.Object.Destroy(base.gameObject, 0.25f);
		}
	}

	public void SetSkillInfo(AttackInfo givenInfo, string givenAnim)
	{
		atkInfo = givenInfo;
		skillAnim = givenAnim;
	}

	/// <summary>
	/// This public method plays its sound at the position cached in Start.
	/// </summary>
	public void PlayAudio()
	{
		SoundManager.PlayWithDistAndSPR("FlameCast", currentPosition, 1.2f);
	}
}
