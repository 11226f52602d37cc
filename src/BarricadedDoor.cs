/*
 * A wooden destructible door with two barricade sprites that break off one at a time as its health
 * drops. On death it bursts into large wood debris. Awake shifts each barricade up or down at
 * random, and InitFSM swaps in the custom Hurt and Dead states.
 */
using UnityEngine;

public class BarricadedDoor : WoodDestructible {
	GameObject barricade0;
	GameObject barricade1;
	
	public override void Awake() {
		base.Awake();
		barricade0 = transform.Find("Barricade0Sprite").gameObject;
		barricade1 = transform.Find("Barricade1Sprite").gameObject;
		
		// Each sprite moves by up to half a unit, and the same offset is taken back out of its
		// yValueOffset.
		float offset = Random.Range(-0.5f,0.5f);
		barricade0.transform.position += new Vector3(0, offset, 0);
		barricade0.GetComponent<SortSpriteLayer>().yValueOffset -= offset;
		offset = Random.Range(-0.5f,0.5f);
		barricade1.transform.position += new Vector3(0, offset, 0);
		barricade1.GetComponent<SortSpriteLayer>().yValueOffset -= offset;
	}
	
	public override void InitFSM() {
		base.InitFSM();
		// These run after base.InitFSM, so they replace the states it registered under the same
		// names.
		fsm.ReplaceState(new BarricadedDoorHurtState("Hurt",fsm,this));
		fsm.ReplaceState(new BarricadedDoorDeadState("Dead",fsm,this));
	}
	
	public class BarricadedDoorHurtState : DestructibleHurtState {
		public BarricadedDoor parent;
		private bool barricade0Broken;
		private bool barricade1Broken;
		public BarricadedDoorHurtState(string stateName, FSM parentFSM, BarricadedDoor parentEntity) : base(stateName,parentFSM,parentEntity) {
			parent = parentEntity;
			barricade0Broken = false;
			barricade1Broken = false;
		}
		
		/// <summary>
		/// Checked each time a hurt ends. Barricade1 goes at 75% health or below, and barricade0 at
		/// 50% or below. The flags make each break happen once, and one big hit that crosses both
		/// thresholds removes both in the same exit.
		/// </summary>
		public override void OnExit() {
			base.OnExit();
			if (!barricade1Broken && parent.health.HealthPercentage <= 0.75f) {
				PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(10,parent.transform.position,null);
				SoundManager.PlayAudioWithDistance(parent.destroyedAudioID,parent.transform.position,null,24f,-1,Random.Range(0.8f,1.2f));
				barricade1Broken = true;
				Destroy(parent.barricade1);
			}
			if (!barricade0Broken && parent.health.HealthPercentage <= 0.5f) {
				PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(10,parent.transform.position,null);
				SoundManager.PlayAudioWithDistance(parent.destroyedAudioID,parent.transform.position,null,24f,-1,Random.Range(0.8f,1.2f));
				barricade0Broken = true;
				Destroy(parent.barricade0);
			}
		}
	}
	
	public class BarricadedDoorDeadState : DestructibleDeadState {
		public BarricadedDoor parent;
		public BarricadedDoorDeadState(string stateName, FSM parentFSM, BarricadedDoor parentEntity) : base(stateName,parentFSM,parentEntity) {
			parent = parentEntity;
		}
		
		public override void OnEnter() {
			base.OnEnter();
			// Debris is centred 1.5 units above the door's origin, with start size 2.
			Vector3 position = parent.transform.position + (Vector3.up*1.5f);
			PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(30,position,new ParticleSystemOverride{startSize = 2});
		}
	}
}
