/*
 * An ElementalBurst that scales its child particle emitter to the burst's scale; both CreateBurst
 * overloads pass this prefab to the base factory and cast the result.
 */
using UnityEngine;

public class WindBurst : ElementalBurst {
	private static GameObject prefab;
	public WindBurst() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindBurst.prefab"));
		}
	}
	public override void Awake() {
		base.Awake();
		partSys = transform.Find("BlastEmitter").GetComponent<ParticleSystem>();
		mainMod = partSys.main;
	}
	public override void Start() {
		base.Start();
		// Start size is three times the scale and ceil(0.75 × scale) particles are emitted, so the
		// default scale 2 gives size 6 and 2 particles; because this runs in Start, a caller can
		// clear emitParticles right after CreateBurst.
		mainMod.startSize = scaleValue * 3f;
		if (emitParticles) {
			partSys.Emit(Mathf.CeilToInt(scaleValue * 0.75f));
		}
	}
	public static WindBurst CreateBurst(Vector3 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 2f) {
		return (WindBurst)ElementalBurst.CreateBurst(WindBurst.Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale, false);
	}
	public static WindBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo, float givenScale = 2f) {
		return (WindBurst)ElementalBurst.CreateBurst(WindBurst.Prefab, givenPosition, givenAtkInfo, givenScale);
	}
	public static readonly string standardSkillID = "WindBurst";
	public bool emitParticles = true;
	private ParticleSystem partSys;
	private ParticleSystem.MainModule mainMod;
}
