/*
 * Drives an ice fist that forms with an icicle effect, follows a transform, and breaks after its 3
 * s life or on an external Reset. Awake finds the Attack child and its collider and hooks
 * TargetHit. SetSkillInfo has to run before Start, because Start copies the stored skill fields
 * into the attack. Execute arms the collider, ends the forming effect and slides the fist out
 * along attackVec. Reset shatters it and, for an empowered fist that was executed, fires ice
 * shards fanned around attackVec. It then destroys the object half a second later.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreezingLungeFist : MonoBehaviour {
	static GameObject prefab;
	Animator anim;
	public Attack attack;
	public bool isEmpowered;
	bool attackInitiated;
	public int iceShardAttackLevel = 2, iceShardCount = 3;
	public Vector2 attackVec;
	public GameObject parentObject;
	public Entity parentEntity;
	public Transform followTrans;
	public Vector3 followOffset;
	Vector2 currentPosition, spawnVector;
	CircleCollider2D attackCol;
	string skillCategory = string.Empty, skillID = string.Empty;
	IceDaggerProjectile spawnedProj;
	IcicleFormEffect formEffect;
	int skillLevel;
	bool skillIsUltimate, resetQueued;
	/// <summary>
	/// When this stopwatch stops running, LateUpdate calls Reset, ending the fist about 3 s after
	/// Start.
	/// </summary>
	ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(3f);
	/// <summary>
	/// Execute starts it. TimePercentage scales followOffset in LateUpdate, so at 0.5 the fist sits
	/// attackVec * 0.75 past followTrans.
	/// </summary>
	ChaosQuickStopwatch followStopwatch = new ChaosQuickStopwatch(0.0625f);

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FreezingLungeFist.prefab"));
		}
	}

	void Awake() {
		anim = GetComponent<Animator>();
		attack = transform.Find("Attack").GetComponent<Attack>();
		attackCol = attack.GetComponent<CircleCollider2D>();
		// Removing before adding keeps TargetHit from being subscribed twice on this attack.
		attack.attackCollisionEventHandlers -= TargetHit;
		attack.attackCollisionEventHandlers += TargetHit;
	}

	void Start() {
		lifeStopwatch.IsRunning = true;
		formEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
		formEffect.Play(80, -20f, 0.2f, 3f, transform);

		attack.SetAttackInfo(skillCategory, skillID, skillLevel, skillIsUltimate);
		attack.knockbackOverwriteVector = attackVec;
	}

	void LateUpdate() {
		if (followTrans != null) {
			transform.position = followTrans.position + Vector3.Lerp(Vector3.zero, followOffset, followStopwatch.TimePercentage);
		}

		// resetQueued is also set when Reset is called from outside, so the timeout never triggers
		// a second break.
		if (!resetQueued && !lifeStopwatch.IsRunning) {
			Reset();
		}
	}

	public void SetSkillInfo(string givenCategory, string givenID, int givenLevel, bool givenUlt) {
		skillCategory = givenCategory;
		skillID = givenID;
		skillLevel = givenLevel;
		skillIsUltimate = givenUlt;
	}

	public void Execute() {
		attackInitiated = true;
		attackCol.enabled = true;
		StopEffects();
		// The 1.5 factor sets the lunge distance in units along attackVec.
		followOffset = attackVec * 1.5f;
		followStopwatch.IsRunning = true;
	}

	public void Reset() {
		resetQueued = true;
		anim.Play ("Break", -1, 0f);
		attackCol.enabled = false;
		// Shards need both flags, so a fist that times out without Execute only breaks.
		if (isEmpowered && attackInitiated) {
			SpawnIceShards();
		}
		StopEffects();
		currentPosition = transform.position;
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, currentPosition, ParticleEffectOverrides.StartSpeed10);
		SoundManager.PlayAudioWithDistance(originTrans: null, audioID: "IceExplode", soundOrigin: currentPosition, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
		SoundManager.PlayAudioWithDistance(originTrans: null, audioID: "IceSolidify", soundOrigin: currentPosition, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
		if (gameObject != null) {
			Destroy(gameObject, 0.5f);
		}
	}

	private void TargetHit(Collider2D col) {
		// Each target collided with is ignored from then on, so the fist hits it once.
		attack.ignoreTargetsList.Add(col.gameObject.GetInstanceID());
	}

	private void SpawnIceShards() {
		currentPosition = transform.position;
		for (int i = 0; i < iceShardCount; i++) {
			// i - 1 gives the offsets -1, 0 and 1 for the default count of three, one direction
			// per shard.
			spawnVector = Globals.GetRotatedCircleVector(30, i - 1, attackVec);
			spawnedProj = Globals.ChaosInst<IceDaggerProjectile>(givenPrefab: IceDaggerProjectile.Prefab, givenPosition: currentPosition, givenQuaternion: Globals.GetRotationQuaternion(spawnVector));
			spawnedProj.parentObject = parentObject;
			spawnedProj.parentEntity = parentEntity;
			spawnedProj.moveSpeed = 48f;
			spawnedProj.flyTime = 0.25f;
			spawnedProj.attackBox.SetAttackInfo(skillCategory, skillID, iceShardAttackLevel, skillIsUltimate);
			spawnedProj.attackBox.knockbackOverwriteVector = spawnVector;
			spawnedProj.moveVector = spawnVector;
			// Ultimate shards keep flying through hits. Other shards skip every target the fist
			// already struck.
			if (skillIsUltimate) {
				spawnedProj.disableOnHit = false;
			}
			else {
				spawnedProj.attackBox.ignoreTargetsList.AddRange(attack.ignoreTargetsList);
			}
		}
	}

	/// <summary>
	/// Clearing formEffect makes the second call, from Execute and then Reset, a no-op.
	/// </summary>
	public void StopEffects() {
		if (formEffect != null) {
			formEffect.Stop();
			formEffect = null;
		}
	}
}
