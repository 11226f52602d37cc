/*
 * Projectile that trails pooled smoke from Start. When reset, it stops its smoke and trail and
 * leaves a FlakField near its last position. The field copies this projectile's attack info and
 * empowered flag, and its target names are set to floor targets.
 */
using UnityEngine;

public class FlakFieldProjectile : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FlakFieldProjectile.prefab"));
		}
	}

	public override void Start()
	{
		base.Start();
		this.smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
		this.smokeEmitter.followTransform = this.transform;
		this.smokeEmitter.transform.position = base.transform.position;
		ParticleEffect particleEffect = this.smokeEmitter;
		float? stuffPerEmit = new float?(80f);
		ParticleSystemOverride onStartOverride = ParticleEffectOverrides.StartLifeTime0p5;
		particleEffect.Play(stuffPerEmit, default(Vector3?), onStartOverride, default(float?), null, default(Vector3?), 0f, true);
	}

	public override void ResetProjectile()
	{
		if (this.smokeEmitter != null)
		{
			this.smokeEmitter.Stop();
			this.smokeEmitter.followTransform = null;
			// Cleared so that a repeated ResetProjectile call skips stopping this emitter again.
			this.smokeEmitter = null;
		}
		if (this.trailEmitter != null)
		{
			this.trailEmitter.Stop();
		}
		this.CreateFlakField();
		base.ResetProjectile();
	}

	private void CreateFlakField()
	{
		// The field goes 0.9 units below the projectile, pushed 0.35 along moveVector; e.g. at
		// (0,0) moving (1,0), it lands at (0.35,-0.9).
		this.curField = Globals.ChaosInst<FlakField>(FlakField.Prefab, null, new Vector3?((Vector2)base.transform.position + Vector2.down * 0.9f + this.moveVector * 0.35f), default(Quaternion?));
		this.curField.attack.SetAttackInfo(this.attackBox.atkInfo, -1);
		AttackInfo.SetFloorTargets(this.curField.attack.atkInfo.targetNames);
		this.curField.isEmpowered = this.isEmpowered;
	}

	public UnityEngine.ParticleSystem trailEmitter;

	private ParticleEffect smokeEmitter;

	private FlakField curField;

	public bool isEmpowered;

	private static UnityEngine.GameObject prefab;
}
