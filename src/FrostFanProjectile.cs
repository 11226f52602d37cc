/*
 * Ice projectile. On start it takes a pooled snow emitter that follows it, with the emitter's stop
 * time set to lifeTime, and plays an ice sound. On reset it emits five icicle-break particles at
 * its position, plays an explosion sound and stops the snow.
 */
using UnityEngine;

public class FrostFanProjectile : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FrostFanProjectile.prefab"));
		}
	}

	public override void Start()
	{
		base.Start();
		this.snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
		this.snowEffect.reqFollowTrans = true;
		this.snowEffect.followTransform = base.transform;
		ParticleEffect particleEffect = this.snowEffect;
		float? stuffPerEmit = new float?(15f);
		float? overrideStopTime = new float?(this.lifeTime);
		particleEffect.Play(stuffPerEmit, default(Vector3?), null, overrideStopTime, null, default(Vector3?), 0f, true);
		string SoundToPlay = "IceFormQuick";
		Vector2? SoundLocation = base.transform.position;
		float ToneRate = SoundManager.StandardPitchRange;
		SoundManager.PlayAudioWithDistance(SoundToPlay, SoundLocation, null, 24f, -1f, ToneRate, false);
	}

	public override void ResetProjectile()
	{
		PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(new int?(5), new Vector3?(base.transform.position), null, default(Vector3?), 0f, default(float?), null);
		SoundManager.PlayAudioWithDistance("IceExplode", base.transform.position, null, 24f, -1f, 1f, false);
		// snowEffect is assigned only in Start, so it is null if a reset comes first.
		if (this.snowEffect != null)
		{
			this.snowEffect.Stop();
		}
		base.ResetProjectile();
	}

	private ParticleEffect snowEffect;

	private static UnityEngine.GameObject prefab;
}
