/*
 * A wooden destructible with "WoodBreak" as its default break sound. It installs a hurt state that
 * plays small elemental particles on each entry, and on break plays a larger elemental burst
 * followed by wood splinters. For Painting instances, fire and lightning emit metal debris and
 * sparks instead and set woodBreakParticleCount to 0, which suppresses the splinters from then on.
 */
using UnityEngine;

public class WoodDestructible : Destructible
{
	public int woodBreakParticleCount = 30;

	public override void Awake()
	{
		base.Awake();
		// Fills in the sound ID only when none was assigned.
		if (!(this.destroyedAudioID == string.Empty))
			return;
		this.destroyedAudioID = "WoodBreak";
	}

	public override void InitFSM()
	{
		base.InitFSM();
		// Must follow base.InitFSM so that the base states exist before "Hurt" is replaced with
		// the wood version.
		fsm.ReplaceState(new WoodDestructibleHurtState("Hurt", fsm, this));
	}

	public override void Break()
	{
		base.Break();
		// Runs before the splinter check because, for Paintings, it can zero
		// woodBreakParticleCount and so skip the splinters.
		ShowElementalEffect(10);
		if (woodBreakParticleCount <= 0)
			return;
		PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(new int?(woodBreakParticleCount), hurtBoxTransform.position, null, new Vector3?(), 0.0f, new float?(), WoodBreakEffect.WoodColor.Default);
	}

	public void ShowElementalEffect(int particleCount = 5)
	{
		// Any wood destructible with the Water element emits snow above itself. A Water Painting
		// also gets a second snow burst below and to the right.
		if (element == ElementType.Water)
			PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(particleCount, this.transform.position + Vector3.up);
		// The element cases below apply only to Painting.
		if (!(this is Painting))
			return;
		switch (element)
		{
			case ElementType.Fire:
				PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(particleCount, this.transform.position - Vector3.up + Vector3.right);
				PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(particleCount, this.transform.position - Vector3.up + Vector3.right);
				woodBreakParticleCount = 0;
				break;
			case ElementType.Water:
				PoolManager.GetPoolItem<ParticleEffect>("SnowDebrisEmitter").Emit(particleCount, this.transform.position - Vector3.up + Vector3.right);
				break;
			case ElementType.Lightning:
				PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(particleCount, this.transform.position - Vector3.up + Vector3.right);
				PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(particleCount, this.transform.position - Vector3.up + Vector3.right);
				woodBreakParticleCount = 0;
				break;
		}
	}

	public class WoodDestructibleHurtState : DestructibleHurtState
	{
		public WoodDestructible parent;

		public WoodDestructibleHurtState(
		  string newName,
		  FSM newFSM,
		  WoodDestructible newEntity)
		  : base(newName, newFSM, newEntity)
		{
			parent = newEntity;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// Each hit shows the small five-particle effect, while Break uses ten.
			parent.ShowElementalEffect(5);
		}
	}
}
