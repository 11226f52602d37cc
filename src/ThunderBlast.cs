/*
 * Delivers one delayed lightning hit. Start begins a delay stopwatch and sizes the glow particles.
 * The first FixedUpdate after the delay spawns a strike visual and a LightningBurst carrying the
 * skill data and knockback settings, then queues the object's destruction.
 */
using Chaos;
using UnityEngine;

public class ThunderBlast : MonoBehaviour
{
	private static GameObject prefab;
	private float destroyDelay = 0.25f;
	private int delayStopwatchID;
	private bool destroyQueued;
	private string skillCat = string.Empty;
	private string skillID = string.Empty;
	private int skillLevel = 1;

	public ParticleSystem lightPartSys;

	private ParticleSystem.ShapeModule shapeMod;

	private bool isUlt;

	private Vector2 atkPosition;

	private LightningBurst curBurst;

	public float delayTime = 1f;

	public float atkRadius = 4f;

	public float knockbackMultiplierOverride;

	public Vector3 knockbackOverwriteVector = Vector3.zero;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderBlast.prefab"));

	private void Start()
	{
		delayStopwatchID = ChaosStopwatch.Begin(delayTime);
		if (lightPartSys != null)
		{
			shapeMod = lightPartSys.shape;
			// The ShapeModule writes through to the particle system, and its radius sits half a
			// unit inside atkRadius, so 4 gives 3.5.
			shapeMod.radius = atkRadius - 0.5f;
		}
	}

	private void FixedUpdate()
	{
		if (!destroyQueued && ChaosStopwatch.Check(delayStopwatchID))
		{
			destroyQueued = true;
			atkPosition = base.transform.position;
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, (Vector3)atkPosition);
			curBurst = LightningBurst.CreateBurst(atkPosition, skillCat, skillID, skillLevel, atkRadius, isUlt);
			curBurst.attack.knockbackOverwriteVector = knockbackOverwriteVector;
			// Zero means no override, leaving the burst's own knockback multiplier in place.
			if (knockbackMultiplierOverride != 0f)
			{
				curBurst.attack.knockbackMultiplierOverride = knockbackMultiplierOverride;
			}
			SoundManager.PlayAudioWithDistance("ThunderClap", base.transform.position);
			CameraController.ShakeCamera(1f);
			if (lightPartSys != null)
			{
				lightPartSys.Stop();
			}
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject, destroyDelay);
			}
		}
	}

	/// <summary>
	/// Must be called before the delay ends, because the stored values are passed to the burst when
	/// it fires.
	/// </summary>
	public void SetSkillData(string givenCat, string givenID, int givenLevel, bool givenUlt = false)
	{
		skillCat = givenCat;
		skillID = givenID;
		skillLevel = givenLevel;
		isUlt = givenUlt;
	}
}
