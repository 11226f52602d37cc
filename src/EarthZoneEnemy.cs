/*
 * Defines an earth zone enemy whose attack slams the ground and sends spike waves outward in a
 * ring. InitFSM builds on the base zone setup, adds Attack and Fall states and swaps in
 * earth-specific Hurt and Dead states. The attack spawns particles, shake and sound at a cached
 * position, creates one SpikeWave per chosen circle slot, then hands off to the base attack. Hurt
 * and Dead add leaf and wood particles and their own sounds.
 */
using UnityEngine;

public class EarthZoneEnemy : ZoneEnemy
{
	public override void InitFSM()
	{
		base.InitFSM();
		fsm.AddState(new EarthZoneAttackState("Attack", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.ReplaceState(new EarthZoneHurtState("Hurt", fsm, this));
		fsm.ReplaceState(new EarthZoneDeadState("Dead", fsm, this));
	}

	public class EarthZoneAttackState : ZoneAttackState
	{
		SpikeWave currentSW;
		int waveCount = 4, randOffset;
		bool audioPlayed;
		Vector2 currentPosition;

		public EarthZoneAttackState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt) { }

		public override void OnEnter()
		{
			base.OnEnter();
			SoundManager.PlayAudioWithDistance("BlobCharge", parent.transform.position);
			// Reset on each entry so the first wave created in this attack gets playSoundOnce
			// false and every later one true.
			audioPlayed = false;
		}

		public override void ExecuteAttack()
		{
			parent.anim.Play("Attack", -1, 0.5f);

			//Cache current position to reference local position
			currentPosition = parent.transform.position;

			//Individual particle effects for each enemy due to animation
			PoolManager.GetPoolItem<LeafEmitter>("FallingLeafEmitter").EmitSingle(Random.Range(1, 3), currentPosition + Vector2.up * 1.5f, ParticleEffectOverrides.Radius0p75, null, 0, null, LeafEmitter.LeafColor.Green);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.1f, 4f, -1, currentPosition);

			//Screen shake to slam (but not for each enemy animation!)
			CameraController.ShakeCamera(0.25f);

			//Create a burst effect before spawning.
			PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, currentPosition);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(25, 1f, -1, -1, currentPosition);

			//Play audio
			SoundManager.PlayAudioWithDistance("RockExplode", currentPosition, null, 24f, -1, SoundManager.StandardPitchRange);

			//Create wave of towers
			randOffset = Globals.RandBool ? 1 : 0;
			// Mathf.Lerp clamps DifficultyValue to 0..1 and the cast truncates, giving 4, 5 or 6,
			// doubled to 8, 10 or 12 circle slots; for example, a value of 0.5 gives 5, so 10
			// slots.
			waveCount = (int)Mathf.Lerp(4, 6, parent.DifficultyValue) * 2;
			// Stepping by 2 uses every other slot, so the number of waves is half of waveCount (4
			// to 6); a randOffset of 1 shifts them onto the odd slots, rotating the ring by one
			// slot.
			for (int i = 0; i < waveCount; i += 2)
				CreateEarthWave(Globals.GetCirclePositionVector(waveCount, i + randOffset));

			base.ExecuteAttack();
		}

		void CreateEarthWave(Vector2 givenVector)
		{
			// The wave spawns at the enemy's current position plus the circle vector, which also
			// becomes its move direction.
			currentSW = Globals.ChaosInst<SpikeWave>(SpikeWave.Prefab, null, (Vector2)parent.transform.position + givenVector);
			currentSW.SetSkillData(parent.skillCategory, "EarthZoneAttack");
			currentSW.moveVector = givenVector;
			// Only the first wave of this attack receives false, since audioPlayed is set true
			// right after and is cleared only in OnEnter.
			currentSW.playSoundOnce = audioPlayed;
			audioPlayed = true;
		}
	}

	public class EarthZoneHurtState : ZoneHurtState
	{
		public EarthZoneHurtState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt) { }

		public override void OnEnter()
		{
			base.OnEnter();

			//Grass effect
			PoolManager.GetPoolItem<LeafEmitter>("FallingLeafEmitter").EmitSingle(Random.Range(2, 3), parent.transform.position + Vector3.up * 1.5f, ParticleEffectOverrides.Radius0p75, null, 0, null, LeafEmitter.LeafColor.Green);
		}

		public override void PlayHurtAudio()
		{
			SoundManager.PlayAudioWithDistance("Squeak1", parent.transform.position, null, 24f, -1, SoundManager.StandardPitchRange);
			SoundManager.PlayAudioWithDistance("VineWaveEnd", parent.transform.position);
		}
	}

	public class EarthZoneDeadState : ZoneDeadState
	{
		public EarthZoneDeadState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt) { }

		public override void OnEnter()
		{
			base.OnEnter();

			//Grass effect
			PoolManager.GetPoolItem<LeafEmitter>("FallingLeafEmitter").EmitSingle(10, parent.transform.position + Vector3.up * 1.5f, ParticleEffectOverrides.RadiusOne, null, 0, null, LeafEmitter.LeafColor.Green);

			//Wood particle effects:

			//Bottom left
			PoolManager.GetPoolItem<WoodBreakEffect>().EmitSingle(3, parent.hurtBoxTransform.position + Vector3.up, null, null, 0, null, WoodBreakEffect.WoodColor.Default);
			//Bottom down
			PoolManager.GetPoolItem<WoodBreakEffect>().EmitSingle(14, parent.hurtBoxTransform.position, null, null, 0, null, WoodBreakEffect.WoodColor.Default);
			//Left side
			PoolManager.GetPoolItem<WoodBreakEffect>().EmitSingle(4, parent.transform.position, null, null, 0, null, WoodBreakEffect.WoodColor.Default);
		}
	}
}
