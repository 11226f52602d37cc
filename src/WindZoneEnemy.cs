/*
 * Makes a stationary wind zone enemy whose attack fires pairs of opposite arrows around a circle,
 * along with wind particles and audio. Awake caches the particle child objects. InitFSM swaps in
 * wind versions of the reposition, hurt and dead states and adds the attack. The nested attack
 * state reads and drives the enclosing enemy's private particle fields through its typed parent
 * reference.
 */
using UnityEngine;

public class WindZoneEnemy : ZoneEnemy 
{
    [HideInInspector] public ParticleSystem windPartSys;
    ParticleSystem attackEffect0;
    ParticleSystem attackEffect1;
    Transform attackEffectTrans;

	public override void Awake()
	{
        // Assigned before base.Awake runs, so the flag is already set during base setup.
        disablePreventFallCollider = true;
        base.Awake();
        // The prefab needs children named WindPartSys and AttackEffect, the latter with
        // SpinEffectTop and SpinEffectBot. If one is missing, Find returns null and the
        // GetComponent call throws.
        windPartSys = transform.Find("WindPartSys").GetComponent<ParticleSystem>();
        attackEffectTrans = transform.Find("AttackEffect");
        attackEffect0 = attackEffectTrans.Find("SpinEffectTop").GetComponent<ParticleSystem>();
        attackEffect1 = attackEffectTrans.Find("SpinEffectBot").GetComponent<ParticleSystem>();
    }
    public override void InitFSM()
    {
        base.InitFSM();
        // Reposition, Hurt and Dead replace states of the same name, while Attack is added as a
        // new state.
        fsm.ReplaceState(new WindZoneRepositionState("Reposition", fsm, this));
        fsm.AddState(new WindZoneAttackState("Attack", fsm, this));
        fsm.ReplaceState(new WindZoneHurtState("Hurt", fsm, this));
        fsm.ReplaceState(new WindZoneDeadState("Dead", fsm, this));
    }
	public override void Start()
	{
		base.Start();
		// Pathing is restricted to the pathfinder's connected node map once base.Start has run.
		traversableNodeMap = Pathfinder.connectedNodeMap;
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
	}
    public class WindZoneRepositionState : ZoneRepositionState
    {
        AudioSource windAudio;

        public WindZoneRepositionState(string newName, FSM newFSM, WindZoneEnemy newEnt) : base(newName, newFSM, newEnt) { }
        public override void OnEnter()
        {
            base.OnEnter();
            // Clearing the handle makes the next Update start the ambience immediately.
            windAudio = null;
        }
        public override void Update()
        {
            // The ambience restarts whenever there is no source or the last one has stopped, so it
            // loops for as long as the state lasts.
            if (windAudio == null || !windAudio.isPlaying)
            {
                windAudio = SoundManager.PlayAudioWithDistance("WindAmbience", parent.transform.position, null, 10f, -1f);
            }
        }
    }
    public class WindZoneAttackState : ZoneAttackState
    {
        /// <summary>
        /// Typed as WindZoneEnemy, so the state can reach the enclosing class's particle systems
        /// and attack effect transform.
        /// </summary>
        public WindZoneEnemy parent;

		Arrow currentAC;

		int currentIndex;
		/// <summary>
		/// Number of positions around the circle that currentIndex walks through.
		/// </summary>
		readonly int maxIndex = 36;

		Vector2 targetVector;

        int warningShotTimerID = -1;
        int warningShotCount = 3;
		float shotInterval = 0.1f;
		bool warningShotStarted;
		int shotStopwatchID;
		int shotCount;
		bool warningShotsDone;

        public WindZoneAttackState(string newName, FSM newFSM, WindZoneEnemy newEnt) : base(newName, newFSM,newEnt)
        {
            parent = newEnt;
            // The main volley scales with difficulty, truncated toward zero. A DifficultyValue of
            // 0.5 gives Lerp(16, 24, 0.5) = 20 shots.
            shotCount = (int)Mathf.Lerp(16, 24, parent.DifficultyValue);
			freezeAnimOnWindup = false;
        }
        public override void OnEnter()
        {
            base.OnEnter();

            // The integer Random.Range returns 0 to 3, so the start index is 4, 12, 20 or 28.
            currentIndex = Random.Range(0, 4) * 8 + 4;

			warningShotsDone = false;
            warningShotStarted = false;
			targetVector = Globals.GetCirclePositionVector(maxIndex, currentIndex);

            if (parent.windPartSys != null)
            {
                // When the enemy's x scale is below 1, the rotation is negated so the wind visuals
                // still point along targetVector.
                parent.windPartSys.transform.localEulerAngles = (parent.transform.localScale.x < 1f) ? -Globals.GetRotationVector (targetVector) : Globals.GetRotationVector(targetVector);
                parent.attackEffectTrans.localEulerAngles = parent.windPartSys.transform.localEulerAngles;

                parent.windPartSys.Play();

                parent.attackEffect0.Play();
                parent.attackEffect1.Play();
            }

			SoundManager.PlayAudioWithDistance("BlobCharge", parent.transform.position);
			SoundManager.PlayAudioWithDistance("TornadoStart", parent.transform.position, null, 24f, -1f, 1.1f);
        }
		/// <summary>
		/// Each call fires one arrow along the current circle direction and one the opposite way,
		/// and turns the spin effect to match.
		/// </summary>
		void ShootArrows()
		{
			targetVector = Globals.GetCirclePositionVector(maxIndex, currentIndex);

			CreateArrow(targetVector);
			CreateArrow(-targetVector);

			parent.attackEffectTrans.localEulerAngles = (parent.transform.localScale.x < 1f) ? -Globals.GetRotationVector(targetVector) : Globals.GetRotationVector(targetVector);

			SoundManager.PlayAudioWithDistance("WindArrowStart", parent.transform.position, null, 24f, -1f, 1.1f);
		}
        /// <summary>
        /// Three warning shots come first, all at the starting index because currentIndex is not
        /// advanced. The main volley of shotCount shots follows, stepping currentIndex by one per
        /// shot, so the arrow pair sweeps around the circle. For example, starting at 4 with 20
        /// shots, the volley fires at indices 4 through 23.
        /// </summary>
        public override void ExecuteAttack()
        {
			if (!warningShotStarted)
			{
				warningShotTimerID = ChaosStopwatch.Begin(0f, true, shotInterval, warningShotCount);
				warningShotStarted = true;

				if (parent.windPartSys != null) parent.windPartSys.Stop();

                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.75f, 0.25f, -1f, parent.transform.position);
			}
            if (!warningShotsDone)
            {
                switch (ChaosStopwatch.CheckInterval(warningShotTimerID))
                {
                    case StopwatchState.Running:

                        break;
                    case StopwatchState.Ready:

						ShootArrows();

                        break;
                    case StopwatchState.Done:
                        // The main volley's stopwatch starts only when the warning stopwatch
                        // reports Done, so the two phases never overlap.
                        warningShotsDone = true;
						shotStopwatchID = ChaosStopwatch.Begin(0f, true, shotInterval, shotCount);

                        break;
                }
            }
            else
            {
				switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
				{
					case StopwatchState.Running:

						break;
					case StopwatchState.Ready:

						ShootArrows();

						currentIndex++;

						break;
					case StopwatchState.Done:


						parent.anim.Play("Idle");

						if (parent.attackEffect0 != null) parent.attackEffect0.Stop();
						if (parent.attackEffect1 != null) parent.attackEffect1.Stop();

						base.ExecuteAttack();

						break;
				}
			}
        }
        public override void OnExit()
        {
            base.OnExit();

			// Stopping the effects here as well keeps them from lingering if the attack is cut
			// short before its Done branch runs.
			if (parent.windPartSys != null) parent.windPartSys.Stop();
			if (parent.attackEffect0 != null) parent.attackEffect0.Stop();
			if (parent.attackEffect1 != null) parent.attackEffect1.Stop();
        }
		void CreateArrow(Vector2 givenVector)
		{
			// Arrows spawn half a unit out from the attack transform. Their speed of 20 for 0.25 s
			// gives them a short reach.
			currentAC = Globals.ChaosInst<Arrow>(Arrow.Prefab, null, (Vector2)parent.atkTrans.position + givenVector * 0.5f, Globals.GetRotationQuaternion(givenVector));
			currentAC.parentObject = parent.gameObject;
			currentAC.parentEntity = parent;
			currentAC.attackBox.SetAttackInfo(parent.skillCategory, "WindZoneAttack", 1);
			currentAC.attackBox.knockbackOverwriteVector = givenVector;
			currentAC.moveVector = givenVector;

            currentAC.flyTime = 0.25f;
            currentAC.moveSpeed = 20f;
		}
	}
	public class WindZoneHurtState : ZoneHurtState
	{
		public WindZoneHurtState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt)
		{

		}
		public override void PlayHurtAudio()
		{
			// The squeak is pitched low, between 0.5 and 0.6.
			SoundManager.PlayAudioWithDistance("Squeak0", parent.transform.position, null, 24f, -1f, Random.Range(0.5f, 0.6f));
            SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
	}
	public class WindZoneDeadState : ZoneDeadState
	{
        public WindZoneDeadState(string newName, FSM newFSM, WindZoneEnemy newEnt) : base(newName,newFSM, newEnt) { }
        public override void OnEnter()
        {
            base.OnEnter();

            // A dust ring plus several air bursts mark the death, two of them raised above the
            // body and rotated in opposite directions.
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(150, 0.25f, -1f, -1f, parent.transform.position);

            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, parent.transform.position, null, new Vector3(0f, 0f, Random.Range(-10f, 10f)));
            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(3, parent.transform.position + Vector3.up *0.25f);


            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, parent.transform.position);

            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, parent.transform.position + Vector3.up, null, new Vector3(0f, 0f, Random.Range(-10f, 10f)));
            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, parent.transform.position + Vector3.up * 0.5f, null, new Vector3(0f, 0f, Random.Range(-190f, -170f)));
        }
		public override void PlayDeadAudio()
		{
			base.PlayDeadAudio();
			SoundManager.PlayAudioWithDistance("VacuumShot", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
	}
}
