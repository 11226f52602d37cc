/*
 * A miniboss mage whose state machine mixes spread-shot attacks, a teleport and quick-shot chain,
 * and minion summons. InitFSM registers every state by name and stores the teleport and quick-shot
 * states in fields, which the nested states read to hand control to each other. On the attack
 * state, a random roll picks the circle attack or the plain spread. After a teleport with a target
 * found, the quick shot fires, teleports again while repeats remain and a location is ready, then
 * ends with a final shot and an idle pause. Most states switch hurt reactions off on entry; only
 * the end pauses of the spread and quick shots switch them back on.
 */
using UnityEngine;

public class SuperMage : MiniBoss
{
	public class SuperMageTeleportState : Enemy.RandomTeleportState
	{
		public SuperMage parent;
		/// <summary>
		/// Keeps the SuperMage-typed parent so ExitTransition can reach quickState; exit time is
		/// three quarters of StdExitTime.
		/// </summary>
		public SuperMageTeleportState(string newName, FSM newFSM, SuperMage newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			parent = newEnt;

			castingAnimName = "Charging";
			teleportRange = 7.5f;

			exitTime = StdExitTime * 0.75f;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			parent.AllowHurtState(false, false, false);
		}

		public override void ExitTransition()
		{
			// Go instantly in case there is an obstacle 
			TargetInfo possibleTargetInfo = parent.UpdateTargetInfo(-1f, false);

			// With a target found, the teleport goes straight to the quick shot, so the two states
			// chain instead of the base exit running.
			if (possibleTargetInfo != null)
			{
				fsm.ChangeState(parent.quickState.name, false);
			}
			else
			{
				base.ExitTransition();
			}
		}
	}

	public class SuperMageAttackCheckState : Mage.BaseAttackCheckState
	{
		public SuperMageAttackCheckState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
		{
		}

		public override void OnEnter()
		{
			// Random.value below 0.3 gives the circle attack, so about three rolls in ten; both
			// names must match the states added in InitFSM.
			attackStateName = Random.value < 0.3f ? "SuperMageCircleAttack" : "SuperMageAttack";
			fsm.ChangeState(attackStateName, false);
		}
	}

	public class SuperMageRepositionState : Enemy.RepositionState
	{
		public SuperMage parent;

		public SuperMageRepositionState(string newName, FSM newFSM, SuperMage newEnt) : base(newName, newFSM, newEnt)
		{
			parent = newEnt;

		}

		public override void ExitTransition()
		{
			base.ExitTransition();
			parent.AllowHurtState(false, false, false);
		}
	}

	/// <summary>
	/// Both fields are assigned in InitFSM, and the nested states use them to change state, so
	/// InitFSM must run before those transitions.
	/// </summary>
	private SuperMageQuickShotState quickState;
	private SuperMageTeleportState teleportState;

	public class SuperMageQuickShotState : Mage.BaseSpreadShotState
	{
		/// <summary>
		/// With a maximum of 1, the first entry has counter 0 so finalShot is false and the exit
		/// teleports; the next entry sees 1 &gt;= 1, fires the final shot, and its exit resets the
		/// counter to 0.
		/// </summary>
		private int repeatCountMax = 1;
		private int repeatCounter = 0;
		private bool finalShot;

		private Vector2 perpendVec;

		private int finalStopwatchID;
		/// <summary>
		/// ExitTransition polls the final stopwatch, so this flag lets the idle-and-vulnerable
		/// setup run once per entry.
		/// </summary>
		private bool shotCompleted = false;

		public SuperMage parent;

		public SuperMageQuickShotState(string newName, FSM newFSM, SuperMage newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false)
		{
			parent = newEnt;

			disablePowerUpEffect = true;

			castingAnimName = "Backhand";

			spawnRange = 1.5f;

			castTime = 0f;
			holdTime = 0f;
			trackTarget = false;
		}

		public override void OnEnter()
		{
			// Decided before base.OnEnter so the whole entry knows whether this is the closing
			// shot.
			finalShot = repeatCounter >= repeatCountMax;
			shotCompleted = false;

			base.OnEnter();
			parent.AllowHurtState(false, false, false);

			SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
		}

		public override bool CreateAllProjectiles()
		{
			perpendVec = Globals.GetPerpendicular(targetVector, true);
			// Five projectiles at circle positions -2 to 2 out of totalPositionCount (10 for this
			// state), spread around targetVector.
			for (int i = -2; i <= 2; i++)
			{
				projectileList.Add(CreateProjectile(Globals.GetRotatedCircleVector(totalPositionCount, i, targetVector)));
			}

			// Dust Burst
			PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(30, Globals.GetRotationVector(-targetVector).z, -1f, -1f, -1f, parent.transform.position);

			CameraController.ShakeCamera(0.3f);

			return true;
		}

		public override Projectile CreateProjectile(Vector2 givenVector)
		{
			// Spawned around the hurt box at spawnRange 1.5 along the given direction, all rotated
			// to face targetVector.
			Projectile proj = ChaosInst<Projectile>(projectilePrefab, (Vector2)parent.hurtBoxTransform.position + (givenVector * spawnRange), Globals.GetRotationQuaternion(targetVector));
			proj.parentObject = parent.gameObject;
			proj.parentEntity = parent;

			// Create Attack Hitbox/Graphic
			proj.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
			proj.attackBox.knockbackOverwriteVector = targetVector;

			// Projectile Settings
			proj.attackBox.collider.enabled = false;
			proj.moveVector = targetVector;

			originalMoveSpeed = proj.moveSpeed;
			proj.moveSpeed = 0f;

			proj.projectileSpriteRenderer.material.SetFloat("_PaletteIndex", 3f);
			proj.anim.Play("Spawn");

			SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

			proj.Show();

			return proj;
		}

		public override void ExtraFireSettings(Projectile givenProj)
		{
			// Flight time is set to 4 seconds and then refreshed so the new value takes effect.
			givenProj.flyTime = 4f;
			givenProj.RefreshFlightTime(false);

			SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}

		// Specific - Always call base method LAST
		public override void ExitTransition()
		{
			// Do a final shot
			if (finalShot)
			{
				// Example: with the final shot, the mage plays Idle, can be hurt, and waits
				// StdExitTime * 4 before the base exit; hurt reactions are switched off again just
				// before leaving.
				if (!shotCompleted)
				{
					shotCompleted = true;
					repeatCounter = 0;
					parent.anim.Play("Idle");
					parent.AllowHurtState(true, false, false);

					finalStopwatchID = ChaosStopwatch.Begin(StdExitTime * 4f);
				}

				if (ChaosStopwatch.Check(finalStopwatchID))
				{
					parent.AllowHurtState(false, false, false);
					base.ExitTransition();
				}
			}
			else
			{
				// On a non-final shot, the mage teleports if a spot is ready; otherwise finalShot
				// is set, so the next poll takes the final-shot branch.
				repeatCounter++;

				if (parent.teleportState.LocationIsReady())
				{
					fsm.ChangeState(parent.teleportState.name, false);
				}
				else
				{
					finalShot = true;
				}
			}
		}
	}

	public class SuperMageSpreadShotState : Mage.BaseSpreadShotState
	{
		private bool useSpeedChange = false;
		/// <summary>
		/// A negative value keeps the prefab speed; the circle attack sets 5.
		/// </summary>
		public float projectileSpeed = -1f;

		public SuperMage parent;
		public SuperMageSpreadShotState(string newName, FSM newFSM, SuperMage newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false)
		{
			parent = newEnt;

			disablePowerUpEffect = true;

			castingAnimName = "Charging";

			spawnRange = 1.0f;

			castTime = 0f;
			holdTime = 0f;
			waveTime = 0.2f;

			trackTarget = false;
		}

		public override void OnEnter()
		{
			// Example: waveCount 3 gives StdExitTime + 2.625, waveCount 1 gives StdExitTime +
			// 0.875; this is set before base.OnEnter reads it.
			exitTime = StdExitTime + (waveCount) * 0.875f;

			base.OnEnter();
			parent.AllowHurtState(false, false, false);

			useSpeedChange = projectileSpeed >= 0;

			SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);

			CameraController.ShakeCamera(0.3f);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();

			// Once the base has queued its exit, the mage becomes hurtable for the rest of the
			// state.
			if (exitQueued)
			{
				parent.AllowHurtState(true, false, false);
			}
		}

		public override bool CreateAllProjectiles()
		{
			if (base.CreateAllProjectiles())
			{
				// Area Of Effect
				PoolManager.GetPoolItem<DustEmitter>().EmitCircle(140, 0.05f, -1f, -1f, parent.transform.position);
				return true;
			}
			return false;
		}

		public override void ExtraCreateSettings(Projectile givenProj)
		{
			givenProj.projectileSpriteRenderer.material.SetFloat("_PaletteIndex", 3f);
			givenProj.anim.Play("Spawn");

			SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}

		public override void ExtraFireSettings(Projectile givenProj)
		{
			// Determine new projectile speed if used
			if (useSpeedChange)
			{
				givenProj.moveSpeed = projectileSpeed;
			}

			givenProj.flyTime = 4f;
			givenProj.RefreshFlightTime(false);

			SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}

		// Specific - Always call base method LAST
		public override void ExitTransition()
		{
			// Clears the skill flag and hurt reactions first; if HandleExtraSkills starts another
			// skill, the base exit is skipped.
			parent.enemySkillUseInProgress = false;
			parent.AllowHurtState(false, false, false);

			// Transition to a different skill
			if (parent.HandleExtraSkills(true, true, true))
			{
				return;
			}

			base.ExitTransition();
		}
	}

	public override void Awake()
	{
		// The display name is set before base.Awake runs.
		bossDisplayName = TextManager.GetUIText("enemyName-minibossMage");

		base.Awake();
	}

	public override void InitFSM()
	{
		// State names here must match the strings passed to ChangeState by the nested states.
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));

		fsm.AddState(new SuperMageRepositionState("Reposition", fsm, this));
		fsm.AddState(new SuperMageAttackCheckState("Attack", fsm, this));
		fsm.AddState(new SuperMageSpreadShotState("SuperMageAttack", fsm, this)
		{
			totalPositionCount = 20,
			projectileCount = 5,
			holdTime = 0.25f,
			waveCount = 1,
		});
		fsm.AddState(new SuperMageSpreadShotState("SuperMageCircleAttack", fsm, this)
		{
			totalPositionCount = 12,
			projectileCount = 12,
			waveTime = 0.1f,
			waveCount = 3,
			projectileSpeed = 5f,
		});

		// Teleports, not repositions
		fsm.AddState(teleportState = new SuperMageTeleportState("SuperMageTeleport", fsm, this, 1, 7, 0f, 40f, 7f));

		fsm.AddState(quickState = new SuperMageQuickShotState("SuperMageQuickShot", fsm, this)
		{
			totalPositionCount = 10,
			holdTime = 0.25f,
		});

		// Summon
		fsm.AddState(new MiniBossSummonState("Summon", fsm, this, 2, 9, 0f, 50f, 20f)
		{
			castingAnimName = "CastAlt",
			enemyPrefabKey = "SkeletonMage",
			maxMinionCount = 2,
			spawnCountPerWave = 2,
			healthAdded = -100,
			parentSummonsList = summonedEnemies,
		});

		// The laser summon state exists only in the final room.
		if (isFinalRoom)
		{
			fsm.AddState(new MiniBossLaserSummonState(fsm, this, "CastAlt"));
		}

		fsm.AddState(new MiniBossReadyState("Ready", fsm, this) { animName = "Raise", });
		fsm.AddState(new MiniBossHurtState("Hurt", fsm, this));
		fsm.AddState(new MiniBossDeadState("Dead", fsm, this));

		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public override void Start()
	{
		base.Start();
		// Assigned after base.Start, so it replaces any mask the base set.
		lineOfSightLayerMask = ChaosCollisions.layerAllWall;
	}

	public override void InitAudio()
	{
		base.InitAudio();

		// Set after base.InitAudio so this pitch range wins.
		minPitch = 0.85f;
		maxPitch = 0.95f;
	}
}
