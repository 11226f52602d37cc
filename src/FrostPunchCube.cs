using UnityEngine;

/// <summary>
/// Ice cube that encases its parent entity; it shatters when the parent leaves the Hurt state or
/// the duration ends.
/// </summary>
public class FrostPunchCube : MonoBehaviour {
	static internal GameObject _prefab;
	[HideInInspector]public Attack attack;
	[HideInInspector]Collider2D triggerCol;								
	public Entity parentEntity;
	public int ogLayerMask;
	public bool attackEnemies, attackAllies, exploded, activated;
	[HideInInspector]public FollowTransform followTransform;
	[HideInInspector]public string skillCategory = string.Empty, skillID = string.Empty;
	[HideInInspector]public int skillLevel = 1;
	public float duration = 10f;
	int durationStopwatchID = -1;

	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostPunchCube.prefab");
			}
			return _prefab;
		}
	}

	void Awake() {
		followTransform = GetComponent<FollowTransform>();
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		// The attack child starts inactive; nothing here enables it.
		attack.gameObject.SetActive(false);
		triggerCol = GetComponent<Collider2D>();
		exploded = false;
		activated = false;
		// Defaults set in Awake, so callers must overwrite them after instantiation and before
		// use.
		skillCategory = "Player0";
		skillID = "FrostPunch";
		skillLevel = 1;							
	}

	void Start() {
		durationStopwatchID = ChaosStopwatch.Begin(duration);
		PlayIceEffect();
		if (parentEntity != null) {
			// The parent is excluded by its hurt box when it has one, else by its own object,
			// matching what the Attack would collide with.
			attack.ignoreTargetsList.Add(parentEntity.hurtBoxTransform == null ? parentEntity.gameObject.GetInstanceID() : parentEntity.hurtBoxTransform.gameObject.GetInstanceID());
		}
	}

	void Update() {
		// Explode sets exploded, so the sound plays and the cube shatters only once; the cube is
		// gone after it, so the removal below does not run again.
		if (ChaosStopwatch.Check(durationStopwatchID) && !exploded) {
			Explode();
			return;
		}
		if (activated) {
			// Once activated, the cube is removed as soon as the parent is gone or no longer hurt,
			// restoring the floor contact layer saved in ogLayerMask.
			if (parentEntity == null || !parentEntity.currentStateName.Contains("Hurt")) {
				if (parentEntity != null && parentEntity.floorContact != null) {
					parentEntity.floorContact.layer = ogLayerMask;
				}
				PlayIceEffect();
				Destroy(gameObject);
				return;
			}
		}
	}

	void PlayIceEffect(int particleCount = 12) {
		// Without a parent hurt box, particles appear two units above the cube.
		Vector3 pos = transform.position + Vector3.up * 2;
		if (parentEntity != null && parentEntity.hurtBoxTransform != null) {
			pos = parentEntity.hurtBoxTransform.position;
		}
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(particleCount, pos);
	}

	void Explode() {
		exploded = true;
		SoundManager.PlayAudioWithDistance(originTrans: null, audioID: "IceBlast", soundOrigin: transform.position, maxDistFromListener: 24f, overridePitch: 1f);
		// The duration's end shatters the cube; an activated cube first gives the parent back its
		// floor contact layer, as its own removal in Update does.
		if (activated && parentEntity != null && parentEntity.floorContact != null) {
			parentEntity.floorContact.layer = ogLayerMask;
		}
		PlayIceEffect();
		Destroy(gameObject);
	}
}
