/*
 * Holds a block of ice on a followed transform until its lifetime ends, then shatters it with an
 * IceBurst, particles, sounds and camera shake. Init has to run before Start, since Start starts
 * the life stopwatch from lifeTime. StopFollow detaches the block early, and LateUpdate moves it
 * after other updates each frame.
 */
using UnityEngine;

public class FrostBlock : MonoBehaviour {
	static GameObject prefab;
	int lifeStopwatchID;
	bool destroyQueued;
	float lifeTime;
	public Animator anim;
	public ParticleSystem blastSys;
	Transform followTrans;
	int skillLvl;
	string skillCat = string.Empty, skillID = string.Empty;
	float burstRadius = 2f;
	
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostBlock.prefab"));
		}
	}

	public void Init(Transform givenTrans, float givenTime, string givenCat, string givenID, int givenLvl, float givenRadius) {
		followTrans = givenTrans;
		lifeTime = givenTime;
		skillCat = givenCat;
		skillID = givenID;
		skillLvl = givenLvl;
		burstRadius = givenRadius;
	}

	public void StopFollow() {
		// Once the shatter has begun, followTrans is already null, so this changes nothing.
		if (!destroyQueued) {
			followTrans = null;
		}
	}

	void Start() {
		lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
	}

	void Update() {
		if (destroyQueued) { return; }
		if (ChaosStopwatch.Check(lifeStopwatchID)) {
			destroyQueued = true;
			// Cleared so the block stays where it shattered during the one second before it is
			// destroyed.
			followTrans = null;
			Vector2 effectPos = transform.position;
			IceBurst.CreateBurst(effectPos, skillCat, skillID, skillLvl, burstRadius);
			ParticleEffect effect = PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect");
			// Three emissions stacked at 0, 1 and 2 units up spread the shards along the block's
			// height, with fewer at each step.
			effect.Emit(20, effectPos, IceBoss.unfortifyEffectOverrides);
			effect.Emit(15, effectPos + Vector2.up, IceBoss.unfortifyEffectOverrides);
			effect.Emit(12, effectPos + Vector2.up * 2f, IceBoss.unfortifyEffectOverrides);
			if (anim != null) {
				anim.Play("Hide");
			}
			if(blastSys != null) {
				blastSys.Emit(100);
			}
			SoundManager.PlayWithDistAndSPR("Shatter", effectPos);
			SoundManager.PlayWithDistAndSPR("IceBlast", effectPos);
			SoundManager.PlayWithDistAndSPR("ImpactIce", effectPos);
			CameraController.ShakeCamera(0.5f);
			Destroy(gameObject, 1f);
		}
	}

	void LateUpdate() {
		if (followTrans != null) {
			transform.position = followTrans.position;
		}
	}
}
