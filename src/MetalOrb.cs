/*
 * Places a metal orb that lives up to 8 seconds and can be turned into a shock net or a lightning
 * burst. ActivateNet, ActivateBurst and Reset share the activated flag, so only the first of them
 * takes effect, and each one stops lifeStopwatch. Update then sees the stopped watch, schedules
 * destruction after destroyTime and stops the ion stream. SetSkillInfo should come before
 * activation, since both effects are created with the stored category, ID and level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MetalOrb : MonoBehaviour
{
	private static GameObject prefab;

	public bool showWarning;

	public Transform ionTrans;

	public ParticleSystem ionPartSys;

	private ParticleSystem.ShapeModule ionShapeMod;

	private ParticleSystem.EmissionModule ionEmitMod;

	public Animator anim;

	public Attack attack;

	public Collider2D atkCol;

	[HideInInspector]
	public List<Vector2> lsList = new List<Vector2>();

	private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(8f);

	public int hitCount = 5;

	private float destroyTime = 0.25f;

	private bool destroyQueued;

	private LightningStream currentLS;

	private bool activated;

	private string skillCategory = string.Empty;

	private string skillID = string.Empty;

	private int skillLevel = 1;

	public static GameObject Prefab
	{
		get
		{
			return MetalOrb.prefab ?? (MetalOrb.prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MetalOrb.prefab"));
		}
	}

	private void Awake()
	{
		ionShapeMod = ionPartSys.shape;
		ionEmitMod = ionPartSys.emission;
		// The 8 s lifetime runs from Awake, so an orb that is never activated still removes itself
		// once the watch stops.
		lifeStopwatch.IsRunning = true;
	}

	private void Start()
	{
		anim.Play("Spire", -1, 0f);
		// The warning line spans from the attack to the first target point. For points 4 units
		// apart, the shape radius is 2 at the midpoint and emission is 40 particles per second.
		if (showWarning && lsList.Count > 0)
		{
			Vector2 vector = attack.transform.position;
			Vector2 vector2 = lsList[0];
			ionTrans.localEulerAngles = Globals.GetRotationVector((vector2 - vector).normalized);
			ionPartSys.transform.position = (vector + vector2) * 0.5f;
			ionShapeMod.radius = (vector - vector2).magnitude * 0.5f;
			ionEmitMod.rateOverTime = ionShapeMod.radius * 20f;
			ionPartSys.Play();
		}
	}

	private void Update()
	{
		if (destroyQueued)
		{
			return;
		}
		if (!lifeStopwatch.IsRunning)
		{
			destroyQueued = true;
			UnityEngine.Object.Destroy(base.gameObject, destroyTime);
			ionPartSys.Stop();
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(new int?(3), new Vector3?(base.transform.position + Vector3.up), null, default(Vector3?), 0f, default(float?), null);
		}
	}

	public void SetSkillInfo(string givenCat, string givenID, int givenLevel = 1)
	{
		skillCategory = givenCat;
		skillID = givenID;
		skillLevel = givenLevel;
	}

	public void ActivateNet(List<Vector2> givenList = null, float givenDelay = 0.25f, float givenDestroy = 0f)
	{
		if (activated)
		{
			return;
		}
		activated = true;
		lifeStopwatch.IsRunning = false;
		destroyTime = givenDestroy;
		ShockNetOrb shockNetOrb = Globals.ChaosInst<ShockNetOrb>(ShockNetOrb.Prefab, base.transform.parent, new Vector3?(base.transform.position), default(Quaternion?));
		shockNetOrb.SetSkillVars(skillCategory, skillID, skillLevel);
		shockNetOrb.targetPosition = base.transform.position;
		// The net orb is set to act at once at this orb's position, with no throw height, flight
		// time or initial delay, and 0.15 s between hits.
		shockNetOrb.throwHeight = 0f;
		shockNetOrb.baseFlightTime = 0f;
		shockNetOrb.initDelay = 0f;
		shockNetOrb.attackDelay = 0.15f;
		shockNetOrb.atkHitCount = hitCount;
		shockNetOrb.targetLocList = ((givenList == null) ? lsList : givenList);
	}

	public void ActivateBurst()
	{
		if (activated)
		{
			return;
		}
		activated = true;
		lifeStopwatch.IsRunning = false;
		destroyTime = 0f;
		LightningBurst.CreateBurst(base.transform.position, skillCategory, skillID, skillLevel, 2.5f, false);
	}

	public void Reset()
	{
		if (activated)
		{
			return;
		}
		activated = true;
		lifeStopwatch.IsRunning = false;
		destroyTime = 0f;
	}
}
