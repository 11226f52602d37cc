/*
 * A rock-hand slam that forms, strikes, then explodes into pellets. Awake finds the hand sections,
 * attack box and impact point, and Start plays rock-forming particles on each section. OnImpact
 * emits the slam effects and starts a stopwatch; Update polls it and, once it expires,
 * PelletExplosion fires a ring of pellets and destroys the object. Destroying it then runs
 * OnDestroy, which scatters debris at each section.
 */
using UnityEngine;

public class EarthClap : MonoBehaviour
{
	// --- STATIC VARIABLES ---
	private static GameObject prefab;

	// --- INSTANCE VARIABLES ---
	[HideInInspector] public Animator anim;
	[HideInInspector] public Attack attack;

	private Transform sec0Trans;
	private Transform sec1Trans;
	private Transform sec2Trans;
	private Transform tipTrans;

	private ParticleSystemOverride pSysSettings;

	private Transform impactTrans;
	private int explodeStopwatchID;
	private bool explodeQueued;
	private Vector2 explodePosition;
	private EarthPellet currentEP;
	/// <summary>
	/// Number of pellets, spread evenly around the ring.
	/// </summary>
	private int pelletCount = 16;

	/// <summary>
	/// Delay in seconds between impact and pellet explosion; also used as the casting circle's
	/// duration.
	/// </summary>
	[HideInInspector] public float explodeTime = 0.5f;

	// --- MAIN CODE ---
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthClap.prefab")); } }

	private void Awake()
	{
		sec0Trans = transform.Find("LeftHand/Section0Sprite");
		sec1Trans = transform.Find("LeftHand/Section1Sprite");
		sec2Trans = transform.Find("LeftHand/Section2Sprite");
		tipTrans = transform.Find("LeftHand/TipSprite");
		anim = GetComponent<Animator>();
		attack = transform.Find("LeftHand/LeftAttackBox").GetComponent<Attack>();

		pSysSettings = new ParticleSystemOverride();
		// A negative start speed together with radius 4 presumably draws particles inward toward
		// each section, shared by all four plays.
		pSysSettings.startSpeed = -18;
		pSysSettings.radius = 4;
		pSysSettings.startLifetime = 0.25f;

		impactTrans = transform.Find("LeftHand/ImpactLocation");
	}

	private void Start()
	{
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(15f, null, pSysSettings, 0.35f, sec0Trans);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(20f, null, pSysSettings, 0.35f, sec1Trans);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(25f, null, pSysSettings, 0.35f, sec2Trans);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Play(30f, null, pSysSettings, 0.35f, tipTrans);
	}

	private void Update()
	{
		// explodeQueued keeps the stopwatch from being checked before OnImpact has started it.
		if (explodeQueued && ChaosStopwatch.Check(explodeStopwatchID))
		{
			PelletExplosion();
		}
	}

	public void SetAttack(string skillCat, string skillID, Vector2 kbOverride)
	{
		attack.SetAttackInfo(skillCat, skillID, 1);
		attack.knockbackOverwriteVector = kbOverride;
	}

	public void OnDestroy()
	{
		RockDebrisEmitter rde = PoolManager.GetPoolItem<RockDebrisEmitter>();
		// When the pool gives no emitter, all section debris is skipped.
		if (rde == null) { return; }
		rde.EmitSingle(10, sec0Trans.position);
		rde.EmitSingle(10, sec1Trans.position);
		rde.EmitSingle(10, sec2Trans.position);
		rde.EmitSingle(10, tipTrans.position);
	}

	public void OnImpact()
	{
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(20, transform.position, RockMedDebrisEmitter.CircleExplosionOverride);

		Vector2 impactPos = impactTrans.position;

		// The floor crack appears only when no collider on any layer lies within 0.25 of the
		// impact point.
		if (Globals.IsCircleClear(impactPos, 0.25f, ChaosCollisions.layerAll))
		{
			PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, impactPos, null);
		}

		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, 10f, -1f, tipTrans.position);
		PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, impactPos, null);

		SoundManager.PlayAudioWithDistance("EarthExplosion", impactPos, null, 24f, -1f, Random.Range(0.9f, 1.1f));
		// explodeTime is read here, so changing it after impact does not affect this explosion.
		explodeStopwatchID = ChaosStopwatch.Begin(explodeTime);
		explodeQueued = true;
		CastingCirclePool.Spawn("Draw", tipTrans.position, true, tipTrans.gameObject, true, false, 0f, 4f, 4f, CastingCircle.enemyColor, explodeTime);
	}

	public void PelletExplosion()
	{
		// Called before the loop so that CreateEarthPellet copies the attack info after the
		// change.
		attack.ChangeAttackInfoLevel(2);
		explodePosition = impactTrans.position;

		for (int i = 0; i < pelletCount; i++)
		{
			// Each index yields one direction, used as both the pellet's movement and its
			// knockback.
			CreateEarthPellet(explodePosition, Globals.GetCirclePositionVector(pelletCount, i));
		}

		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(50, explodePosition, RockDebrisEmitter.CircleExplosionOverride);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1f, -1f, -1f, explodePosition);

		SoundManager.PlayAudioWithDistance("ShatterStone", explodePosition, null, 24f, -1f, SoundManager.StandardPitchRange);

		CameraController.ShakeCamera(0.4f);
		// OnDestroy runs after this, adding the section debris on top of the explosion.
		Destroy(this.gameObject);
	}

	private void CreateEarthPellet(Vector2 givenLocation, Vector2 givenVector)
	{
		// Parented to this object's parent, so pellets survive the Destroy of this object.
		currentEP = Globals.ChaosInst<EarthPellet>(EarthPellet.Prefab, transform.parent, givenLocation);
		currentEP.attackBox.SetAttackInfo(attack.atkInfo);
		currentEP.attackBox.knockbackOverwriteVector = givenVector;
		currentEP.moveVector = givenVector;
		// A speed of 30 for 0.125 seconds carries each pellet about 3.75 units.
		currentEP.moveSpeed = 30f;
		currentEP.flyTime = 0.125f;
	}
}
