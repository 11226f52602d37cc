/*
 * Drives an orb that summons three attack orbs to circle its hurt box and pulses their orbit
 * radius between 0.5 and 2.5. The inherited attackStopwatch times each half of the pulse. Hurt
 * pauses the pulse and stops the orbs orbiting until it exits. Dead destroys any orbs still alive.
 */
using System;
using UnityEngine;

public class OrbRevolveFamiliar : OrbFamiliar
{
	#region Prefab References
	private static GameObject prefab = null;
	public static GameObject Prefab { get { return OrbRevolveFamiliar.prefab ?? (OrbRevolveFamiliar.prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/OrbRevolveFamiliar.prefab")); } }
	#endregion

	#region State Variables
	private ChaosQuickStopwatch sfxStopwatch = new ChaosQuickStopwatch(0.5f);
	/// <summary>
	/// Set to 3 in Start, and the orb array is sized to match.
	/// </summary>
	private int atkOrbSpawnCount;
	private AttackOrb[] atkOrbArray;
	/// <summary>
	/// Tells which way the current pulse runs: true while the radius grows, false while it shrinks.
	/// </summary>
	private bool expanding = true;
	private float orbitLerpValue = 0.0f;
	private bool allowOrbit = true;
	#endregion

	#region Enemy State Classes
	public class OrbRevolveHurtState : OrbHurtState
	{
		public OrbRevolveFamiliar parent;

		public OrbRevolveHurtState(string newName, FSM newFSM, OrbRevolveFamiliar newEnt) : base (newName, newFSM, newEnt) {
			this.parent = newEnt;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			this.parent.ToggleOrbits(false);
		}

		public override void OnExit()
		{
			base.OnExit();
			this.parent.ToggleOrbits(true);
		}

		public override void ExitTransition()
		{
			this.fsm.ChangeState(this.fsm.defaultStateName, false);
		}
	}
	
	public class OrbRevolveDeadState : Enemy.EnemyDeadState
	{
		public OrbRevolveFamiliar parent;

		public OrbRevolveDeadState(string newName, FSM newFSM, OrbRevolveFamiliar newEnt) : base (newName, newFSM, newEnt) {
			this.parent = newEnt;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			// Orbs destroyed elsewhere show as null and are skipped.
			foreach (AttackOrb orb in this.parent.atkOrbArray) {
				if (orb != null)
					orb.DestroyAttackOrb();
			}
		}
	}
	#endregion

	#region Unity Methods
	public override void InitComponents()
	{
		base.InitComponents();

		this.attackSkillID = "OrbRevolveFamiliarAttack";
	}

	public override void Start()
	{
		base.Start();

		// Prepare our data, summon our attack orbs
		this.atkOrbSpawnCount = 3;
		// Must follow base.Start, which creates the attackStopwatch that SummonOrbs starts.
		this.atkOrbArray = new AttackOrb[this.atkOrbSpawnCount];
		this.SummonOrbs();
	}

	public override void InitFSM()
	{
		base.InitFSM();

		// Swaps in the versions that pause the orbits while hurt and clean up the orbs on death.
		this.fsm.ReplaceState(new OrbRevolveHurtState("Hurt", this.fsm, this));
		this.fsm.ReplaceState(new OrbRevolveDeadState("Dead", this.fsm, this));
	}

	public override void Update()
	{
		base.Update();

		this.HandleOrbSpin();
	}
	#endregion

	#region Actions
	private void SummonOrbs()
	{
		AttackOrb orb;
		// A random unit vector sets the starting phase. The orbs are then spaced evenly around the
		// hurt box and parented to this orb's parent.
		Vector2 startingRotation = UnityEngine.Random.insideUnitCircle.normalized;

		for (int index = 0; index < this.atkOrbSpawnCount; index++) {
			orb = Globals.ChaosInst<AttackOrb>(AttackOrb.Prefab, this.transform.parent, (Vector3)((Vector2)this.hurtBoxTransform.position + Globals.GetRotatedCircleVector(this.atkOrbSpawnCount, index, startingRotation)));
			orb.attack.SetAttackInfo(this.skillCategory, this.attackSkillID, 1, false);
			orb.orbitTrans = this.hurtBoxTransform;
			this.atkOrbArray[index] = orb;
		}
		
		this.attackStopwatch.IsRunning = true;
	}

	private void HandleOrbSpin()
	{
		this.orbitLerpValue = this.attackStopwatch.TimePercentage;

		for (int index = 0; index < this.atkOrbSpawnCount; index++) {
			if (this.atkOrbArray[index] == null) {continue;}
			// Expanding, the radius is 0.5 + 2t; contracting, it is 0.5 + 2(1 − t). At t = 0.25
			// this gives 1.0 while growing and 2.0 while shrinking.
			this.atkOrbArray[index].movement.orbitRadius = 0.5f + 2.0f * (this.expanding ? this.orbitLerpValue : 1.0f - this.orbitLerpValue);
		}

		// When a cycle reaches a percentage of 1 and orbiting is allowed, the direction flips and
		// the next cycle starts.
		if (this.allowOrbit && this.orbitLerpValue == 1.0f) {
			this.expanding = !this.expanding;
			this.attackStopwatch.IsRunning = true;
		}

		// Replays the wind sound every 0.5 seconds, following the orb's transform.
		if (!this.sfxStopwatch.IsRunning) {
			this.sfxStopwatch.IsRunning = true;
			SoundManager.PlayAudioWithDistance("AirWindup", default(Vector2?), this.transform, 24.0f, 0.05f);
		}
	}

	private void ToggleOrbits(bool status)
	{
		this.allowOrbit = status;

		for (int index = 0; index < this.atkOrbSpawnCount; index++) {
			if (atkOrbArray[index] != null)
				this.atkOrbArray[index].allowOrbit = this.allowOrbit;
		}
		
		// Pausing the stopwatch freezes the percentage, so the radius holds still while orbiting
		// is off.
		this.attackStopwatch.IsPaused = !this.allowOrbit;
	}
	#endregion
}
