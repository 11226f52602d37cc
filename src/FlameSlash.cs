/*
 * Fire slash that plays a sound at a random, slightly lowered pitch on start. On its first reset
 * it stops its fire particles and flings their parent transform away on its own before the base
 * reset.
 */
using UnityEngine;

public class FlameSlash : Projectile
{
	public static UnityEngine.GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FlameSlash.prefab"));
		}
	}

	public override void Start()
	{
		base.Start();
		string SoundToPlay = "VacuumExplosion";
		Vector2? SoundLocation = base.transform.position;
		float ToneRate = Random.Range(0.85f, 0.95f);
		SoundManager.PlayAudioWithDistance(SoundToPlay, SoundLocation, null, 24f, -1f, ToneRate, false);
	}

	public override void ResetProjectile()
	{
		// The flag makes the detach run once; the base reset still runs on every call.
		if (!this.partSysReset)
		{
			this.partSysReset = true;
			for (int i = 0; i < this.firePartSystems.Length; i++)
			{
				if (this.firePartSystems[i] != null)
				{
					this.firePartSystems[i].Stop();
				}
			}
			this.partSysTrans.SetParent(null);
			// The new Rigidbody2D is pushed by moveVector times moveSpeed times 35, so the
			// detached flames drift on in the travel direction until they are destroyed after 0.75
			// seconds.
			this.partSysTrans.gameObject.AddComponent<Rigidbody2D>().AddForce(this.moveVector * this.moveSpeed * 35f);
			UnityEngine.Object.Destroy(this.partSysTrans.gameObject, 0.75f);
			SoundManager.PlayAudioWithDistance("FireBlastODEnd", base.transform.position, null, 24f, -1f, 1f, false);
		}
		base.ResetProjectile();
	}

	public Transform partSysTrans;

	public UnityEngine.ParticleSystem[] firePartSystems;

	private bool partSysReset;

	private static UnityEngine.GameObject prefab;
}
