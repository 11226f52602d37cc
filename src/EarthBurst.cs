/*
 * A rock particle burst built on ElementalBurst. Awake caches the RockEmitter system and its
 * SmallRockEmitter child together with their main modules, and Start emits both scaled by
 * scaleValue unless skipParticleEmit is set. The static CreateBurst overloads pass this prefab to
 * the base factory and cast the result.
 */
using UnityEngine;

public class EarthBurst : ElementalBurst
{
	private static GameObject prefab;

	// --- INSTANCE VARIABLES ---
	private ParticleSystem partSys;
	private ParticleSystem.MainModule partSysMain;
	private ParticleSystem subPartSys;
	private ParticleSystem.MainModule subPartSysMain;
	public bool skipParticleEmit;

	public static readonly string standardSkillID = "EarthBurst";
	public static readonly string floorSkillID = "EarthBurstFloor";

	// --- MAIN CODE ---
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthBurst.prefab")); } }

	public override void Awake()
	{
		base.Awake();
		Transform rockTrans = transform.Find("RockEmitter");
		partSys = rockTrans.GetComponent<ParticleSystem>();
		// Assigning through the cached main modules changes the live systems' settings, which Emit
		// relies on.
		partSysMain = partSys.main;
		subPartSys = rockTrans.Find("SmallRockEmitter").GetComponent<ParticleSystem>();
		subPartSysMain = subPartSys.main;
	}

	public override void Start()
	{
		base.Start();

		if (!skipParticleEmit)
		{
			// Counts are truncated to int: scaleValue 2 gives 20 rocks at speed 18 and 12 small
			// rocks at 14; 1.25 gives 12 and 7.
			Emit((int)(scaleValue * 10), (int)(scaleValue * 6), scaleValue * 9, scaleValue * 7);
		}
	}

	public void Emit(int emitCount = 10, int subEmitCount = 6, float startSpeed = 9, float subStartSpeed = 7)
	{
		// Speeds are set before emitting so the particles emitted here use them.
		partSysMain.startSpeed = startSpeed;
		subPartSysMain.startSpeed = subStartSpeed;
		partSys.Emit(emitCount);
		subPartSys.Emit(subEmitCount);
	}

	public static EarthBurst CreateBurst(Vector3 givenPosition,
		string skillCategory = "",
		string skillID = "",
		int skillLevel = 1,
		float givenScale = 2f)
	{
		// The cast relies on the base factory returning the EarthBurst on the instantiated prefab.
		return (EarthBurst)CreateBurst(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale);
	}

	public static EarthBurst CreateBurst(Vector3 givenPosition,
		AttackInfo givenAtkInfo,
		float givenScale = 2f)
	{
		return (EarthBurst)CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
	}
}
