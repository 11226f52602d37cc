/*
 * A melee scythe that plays sound and particle cues and is torn down once. EndAttack sets
 * destroyQueued, which also stops Update from calling the base. It bursts the blade and handle
 * particles and detaches the particle holder, which is destroyed one second later. It then plays
 * the Destroy animation and destroys the scythe after 0.2 seconds. SetEmitStatus and EmitRing
 * drive the particle systems and play matching sounds.
 */
using UnityEngine;

public class ChaosScytheObject : MeleeAttackObject
{
	private static GameObject prefab;

	public Transform partSysTrans;
	public ParticleSystem bladeSys;
	public ParticleSystem handleSys;
	public ParticleSystem ringSys;
	bool destroyQueued = false;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosScythe.prefab"));
		}
	}

	public override void Start()
	{
		base.Start();

		SoundManager.PlayWithDistAndSPR("ChaosWarble", transform.position);
	}

	public override void Update()
	{
		if (destroyQueued)
		{
			return;
		}

		base.Update();
	}

	public override void EndAttack()
	{
		if (destroyQueued)
		{
			return;
		}

		destroyQueued = true;

		bladeSys.Emit(3);
		handleSys.Emit(5);
		partSysTrans.SetParent(null);
		Destroy(partSysTrans.gameObject, 1f);

		SoundManager.PlayAudioWithDistance("WindThump", transform.position, null, 24f, 0.05f);

		anim.Play("Destroy");

		if (attack != null)
		{
			attack.attackCollisionEventHandlers -= CheckCollision;
		}

		if (this.gameObject != null)
		{
			Destroy(this.gameObject, 0.2f);
		}
	}

	public void SetEmitStatus(int givenStatus)
	{
		// A status of 1 starts both systems and plays a swing sound; any other value stops them.
		switch (givenStatus)
		{
			case 1:
				bladeSys.Play();
				handleSys.Play();
				SoundManager.PlayWithDistAndSPR("StandardHeavySwing", transform.position);
				break;
			default:
				bladeSys.Stop();
				handleSys.Stop();
				break;
		}
	}

	public void EmitRing()
	{
		ringSys.Emit(30);
		SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", transform.position);
	}
}
