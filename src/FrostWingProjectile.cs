/*
 * Ice projectile with the same snow trail, sound and shatter on reset as the fan version, which
 * can also be held at an offset by a FollowTransform before launch. InitFollow attaches it to a
 * transform. Release refreshes its flight time, detaches it, turns velocity updates on and enables
 * its attack and wall colliders.
 */
using UnityEngine;

public class FrostWingProjectile : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FrostWingProjectile.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		// The FollowTransform component must be on the same object, because InitFollow and Release
		// use it without a null check.
		this.followTrans = base.GetComponent<FollowTransform>();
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
		if (this.snowEffect != null)
		{
			this.snowEffect.Stop();
		}
		base.ResetProjectile();
	}

	public void InitFollow(Transform givenTrans, Vector2 givenOffset)
	{
		this.followTrans.followTransform = givenTrans;
		this.followTrans.followOffset = (Vector3)givenOffset;
	}

	public void Release()
	{
		// RefreshFlightTime(false) runs first, so the flight phase restarts at the moment of
		// release.
		base.RefreshFlightTime(false);
		this.followTrans.followTransform = null;
		this.updateVelocity = true;
		this.attackCollider.enabled = true;
		this.wallCollider.enabled = true;
	}

	public UnityEngine.Collider2D attackCollider;

	private ParticleEffect snowEffect;

	private FollowTransform followTrans;

	private static UnityEngine.GameObject prefab;
}
