/*
 * Basic earth projectile whose only addition to the base is two rock-debris bursts on reset; the
 * prefab is loaded once from the bundle and cached.
 */
using UnityEngine;
using Rewired;
using Chaos.AnimatorExtensions;

public class EarthPellet : Projectile
{
	#region Vars

	static private GameObject 			prefab;		

	#endregion

	#region Var Encapsulations
	static public GameObject Prefab{
		get {return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthPellet.prefab"));}
	}
	#endregion

	public override void ResetProjectile()
	{
		base.ResetProjectile();
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(1,transform.position,RockDebrisEmitter.SmallCircleSlowExplosionOverride);
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(1,transform.position,ParticleEffectOverrides.StartLifeTime0p15);
	}
}
