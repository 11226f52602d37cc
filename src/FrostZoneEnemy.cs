/*
 * Customises a zone enemy with frost behaviour. On top of the base FSM it replaces the reposition,
 * dead and hurt states and adds an attack state. While repositioning, it plays an ice chime at
 * random intervals of 0.3 to 0.7 seconds. The attack builds a ring of frost stabs on its first
 * ExecuteAttack call and waits for a half-second delay stopwatch. It then plays the attack clip
 * and hands over to the base attack, and it destroys every stab when the state exits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FrostZoneEnemy : ZoneEnemy
{
	#region Setup
	public override void Awake()
	{
		// This is set before base.Awake, so the base setup already sees it.
		disablePreventFallCollider = true;
		base.Awake();
	}
	
	public override void InitFSM()
	{
		base.InitFSM();

		fsm.ReplaceState(new FrostZoneRepositionState("Reposition", fsm, this));
		
		//Add new states below
		fsm.AddState(new FrostZoneAttackState("Attack", fsm, this));
		
		fsm.ReplaceState(new FrostZoneDeadState("Dead", fsm, this));
		fsm.ReplaceState(new FrostZoneHurtState("Hurt", fsm, this));
	}
	
	public override void Start()
	{
		base.Start();
		
		// Both values are assigned after base.Start, so they override anything set there.
		traversableNodeMap = Pathfinder.connectedNodeMap;
		
		lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
	}
	#endregion
	
	#region States
	public class FrostZoneRepositionState : ZoneRepositionState
	{
		private int audioStopwatchID;
		
		public FrostZoneRepositionState(string newName, FSM newFSM, FrostZoneEnemy newEnt): base(newName, newFSM, newEnt){}
		
		/// <summary>
		/// A new random delay is drawn on each read, so each chime interval differs.
		/// </summary>
		private float AudioDelay
		{
			get
			{
				return UnityEngine.Random.Range(0.3f, 0.7f);
			}
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			audioStopwatchID = ChaosStopwatch.Begin(AudioDelay);
		}

		public override void Update()
		{
			base.Update();
			
			if(ChaosStopwatch.Check(audioStopwatchID))
			{
				// The stopwatch restarts on each chime, so chimes repeat for as long as the state
				// runs.
				audioStopwatchID = ChaosStopwatch.Begin(AudioDelay);
				SoundManager.PlayAudioWithDistance("IceChime", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			}
		}
	}
	
	public class FrostZoneAttackState : ZoneAttackState
	{
		private FrostStab currentFS;
		private bool fsCreated = false;
		/// <summary>
		/// Created once in the constructor and reused by every attack this state runs.
		/// </summary>
		private ChaosQuickStopwatch delayStopwatch;
		private List<FrostStab> fsList = new List<FrostStab>();
		private int fsCount = 4;
		
		public FrostZoneAttackState(string newName, FSM newFSM, ZoneEnemy newEnt): base(newName, newFSM, newEnt)
		{
			delayStopwatch = new ChaosQuickStopwatch(0.5f);
		}

		public override void OnEnter()
		{ 
			base.OnEnter();
			
			// This is reset on each entry, so the next ExecuteAttack builds a new ring.
			fsCreated = false;
			
			parent.anim.Play("Charge", -1, 0);
		}

		public override void Update()
		{
			base.Update();
			
			// Until the base entry stopwatch ends, the Charge clip is held at its first frame.
			if(!ChaosStopwatch.Check(enterStopwatchID))
			{
				parent.anim.Play("Charge", -1, 0);
				return;
			}

		}
		
		public override void ExecuteAttack()
		{
			// A guard flag limits the ring and its sounds to the first call of each attack. Later
			// calls return below until delayStopwatch stops running.
			if(!fsCreated)
			{
				fsCreated = true;
				
				delayStopwatch.IsRunning = true;
				
				// The cast truncates before doubling. DifficultyValue 0 gives 8 slots, 0.5 and
				// 0.75 both give 10, and 1 gives 12; Mathf.Lerp clamps.
				fsCount = (int)Mathf.Lerp(4, 6, parent.DifficultyValue) * 2;
				
				// A stab goes in every other slot, and the random start of 0 or 1 picks the even
				// or odd slots. With 8 slots, stabs land at 0, 2, 4, 6 or 1, 3, 5, 7, so half of
				// fsCount stabs are created.
				for(int i = (Globals.RandBool ? 1 : 0); i < fsCount; i+= 2)
				{
					CreateFrostStab(Globals.GetCirclePositionVector(fsCount, i));
				}
					
				SoundManager.PlayAudioWithDistance("BlobCharge", parent.transform.position);
				SoundManager.PlayAudioWithDistance("IceForm2", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			}
			
			if(delayStopwatch.IsRunning)
				return;
			
			parent.anim.Play("Attack", -1, 0);
			
			base.ExecuteAttack();
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			// Stabs are destroyed on every exit, and the list is cleared so the next attack starts
			// empty.
			foreach(FrostStab fs in fsList)
			{
				if(fs != null)
					GameObject.Destroy(fs.gameObject);
			}
			fsList.Clear();
		}
		
		private void CreateFrostStab(Vector2 givenVector)
		{
			// Each stab is parented to atkTrans and rotated toward its ring direction, which also
			// becomes its knockback direction.
			currentFS = Globals.ChaosInst<FrostStab>(FrostStab.Prefab, parent.atkTrans, parent.atkTrans.position, Globals.GetRotationQuaternion(givenVector));
			currentFS.attack.SetAttackInfo(parent.skillCategory, "FrostZoneAttack");
			currentFS.attack.knockbackOverwriteVector = givenVector;
			currentFS.attackDelay = 0.75f;
			fsList.Add(currentFS);
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(2, currentFS.transform.position);
		}
	}

	public class FrostZoneDeadState : ZoneDeadState
	{
		public FrostZoneDeadState (string newName, FSM newFSM, ZoneEnemy newEnt): base(newName, newFSM, newEnt){}

		public override void OnEnter(){
			base.OnEnter();

			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(6, parent.hurtBoxTransform.position);
			// Snow is emitted one unit above the hurt box, using the Radius0p5 override.
			PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(5, parent.hurtBoxTransform.position + Vector3.up, ParticleEffectOverrides.Radius0p5);
		}
	}
	
	public class FrostZoneHurtState : ZoneHurtState
	{
		public FrostZoneHurtState (string newName, FSM newFSM, ZoneEnemy newEnt): base(newName, newFSM, newEnt){}

		public override void OnEnter(){
			base.OnEnter();
			
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(4, parent.hurtBoxTransform.position);
		}
		
		public override void PlayHurtAudio()
		{
			SoundManager.PlayAudioWithDistance("Squeak0", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			SoundManager.PlayAudioWithDistance("IceShake", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
	}
	#endregion
}
