/*
 * Shows a lightning needle for 5 s with an aura that follows it, then breaks it. Reset can be
 * called early, and the destroyQueued flag makes it run only once: it plays the break animation,
 * stops the aura, emits hit particles and a sound, and destroys the object after 0.25 s.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PiercingShock : MonoBehaviour
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab != null ? prefab : prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PiercingShock.prefab"); } }
	ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5f);
	ParticleEffect auraEffect;
	public Animator anim;
	public Attack attack;
	public bool destroyQueued;
	void Start ()
	{
		lifeStopwatch.IsRunning = true;
		auraEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		auraEffect.reqFollowTrans = true;
		auraEffect.Play(25, null, ParticleEffectOverrides.WorldSpaceOverride, null, transform);
		// The pitch is random between 1.15 and 1.25.
		SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, null, 24f, -1f, Random.Range(1.25f - 0.1f, 1.25f));
	}
	void Update ()
	{
		// Once the lifetime stopwatch stops, Reset is called only once, because it sets
		// destroyQueued.
		if(destroyQueued || lifeStopwatch.IsRunning) return;
		Reset();
	}
	public void Reset ()
	{
		if(destroyQueued) return;
		destroyQueued = true;
		anim.Play("NeedleBreak", -1, 0);
		if(auraEffect != null) auraEffect.Stop();
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, transform.position);
		SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		if(gameObject != null)
			Destroy(gameObject, 0.25f);
	}
}
