/*
 * Spawns and plays the lightning burst area effect. The prefab is loaded once and cached in a
 * static field, and the two CreateBurst overloads pass it to the base-class factory. On Start each
 * instance sizes its particle emission from scaleValue and plays a distance-scaled sound.
 */
using UnityEngine;

public class LightningBurst : ElementalBurst
{
	private static GameObject prefab;
	private ParticleSystem partSys;
	private ParticleSystem.MainModule mainMod;
	public bool skipParticleEmit;
	public bool playAudio = true;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/LightningBurst.prefab"));
		}
	}
	public static readonly string standardSkillID = "LightningBurst";
	public static readonly string floorSkillID = "LightningBurstFloor";
	public override void Awake()
	{
		base.Awake ();
		partSys = transform.Find ("LightningEmitter").GetComponent<ParticleSystem>();
		// ParticleSystem modules are structs that write through to the system, so setting
		// startSpeed on this stored copy later changes the emitter.
		mainMod = partSys.main;
	}
	public override void Start()
	{
		base.Start ();
		if (!skipParticleEmit)
		{
			// Both numbers grow with scaleValue: at scale 2 particles start at speed 40 and 24 are
			// emitted.
			mainMod.startSpeed = scaleValue * 20f;
			partSys.Emit ((int)(scaleValue * 12f));
		}
		if (playAudio)
		{
			SoundManager.PlayAudioWithDistance ("LightningBurst", transform.position);
		}
	}
	public static LightningBurst CreateBurst (Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 1f, bool givenUlt = false)
	{
		return CreateBurst (Prefab, givenPosition, skillCategory: skillCategory, skillID: skillID, skillLevel: skillLevel, givenScale: givenScale, isUltimate: givenUlt) as LightningBurst;
    }
	public static LightningBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = 1f)
	{
		return CreateBurst (Prefab, givenPosition, givenAtkInfo: givenAtkInfo, givenScale: givenScale) as LightningBurst;
    }
}
