/*
 * Implements a set of player skill states, each spawning prefab instances such as a skeleton
 * minion, a snowman, a stone wall, orbiting swords, thunder waves, tornadoes, tumble fists, a
 * turret, boomerang swords and tele-strikes. Every state gets the parent FSM and player in its
 * constructor, where it sets animation timing and flags. It then spawns its objects in OnEnter or
 * ExecuteSkill and stamps their attack info with the player's skill category and the state's skill
 * ID. Empowered and ultimate variants change counts, levels or add timed sequences, driven by
 * ChaosStopwatch checks made every frame. States that disable enemy floor collisions or add move
 * speed mods on entry undo them in OnExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public partial class Player : Entity
{
	public partial class SummonSkeletonMinionState : UseBaseMinion
	{
		public static string staticID = "SummonSkeletonMinion";

		/// <summary>
		/// Multiplied onto the ultimate minion's existing scale, so a prefab scale of 1 becomes
		/// 1.25.
		/// </summary>
		private float ultMinionScale = 1.25f;

		public SummonSkeletonMinionState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			isMeleeSkill = true;

			hasSignatureVariant = true;

			// Keyed by staticID and applied only to the ultimate minion in SummonAllMinions, never
			// to normal summons.
			animSpeedMod = new NumVarStatMod(staticID, -0.25f, 10, VarStatModType.Multiplicative, false);

			minionPrefab = ChaosBundle.Get("Assets/Prefabs/Allies/SkeletonMinion.prefab");
		}

		public override string OnEnterAnimStr => parent.GSlamAnimStr;

		public override void SummonAllMinions()
		{
			// The ultimate path keeps one enlarged minion in ultMinion at skill level 2; the
			// normal path uses level 1 and the base summoning.
			if (isUltimate)
			{
				SetSkillLevel(2);

				// A previous ultimate minion that is still alive (not in the "Dead" state) is
				// destroyed first, so a recast replaces it instead of adding a second one.
				if (ultMinion != null && ultMinion.currentStateName != "Dead")
				{
					ultMinion.DestroyMinion();
				}

				ultMinion = SummonMinion();
				ultMinion.transform.localScale *= ultMinionScale;
				ultMinion.animSpeedHandler.Modify(animSpeedMod, true);
				ultMinion.health.ignoreHurtVarStat.AddMod(Health.baseIgnoreMod);
			}
			else
			{
				SetSkillLevel(1);
				base.SummonAllMinions();
			}
		}
	}

	public class SummonSnowman : SkillState
	{
		public override string OnEnterAnimStr => parent.PBAoEAnimStr;

		public static string staticID = "SummonSnowman";

		/// <summary>
		/// Holds only the latest snowman; earlier ones are not tracked by this state.
		/// </summary>
		private Snowman currentSM;

		private UnityEngine.Vector2 spawnLocation;

		/// <summary>
		/// Built lazily on the first empowered cast and reused afterwards, so every empowered
		/// snowman receives the same mod instance.
		/// </summary>
		private NumVarStatMod empoweredAnimMod;

		public SummonSnowman(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			SetAnimTimes(0f, 0.2f, 0.4f, 0.8f, 0.9f, 1f);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			spawnLocation = GetAvailableNearbyLocation(parent.transform.position, false, true);

			// A zero vector is treated as "no free spot found" and the player's own position is
			// used instead.
			if (spawnLocation == Vector2.zero)
			{
				spawnLocation = parent.transform.position;
			}

			currentSM = this.ChaosInst<Snowman>(Snowman.Prefab, spawnLocation);
			currentSM.attack.SetAttackInfo(parent.skillCategory, skillID);
			currentSM.parentObject = parent.gameObject;

			// Empowered snowmen get 1.5x lifetime and attack range, e.g. a lifetime of 10 becomes
			// 15.
			if (IsEmpowered)
			{
				currentSM.lifeTime *= 1.5f;
				currentSM.attackRange *= 1.5f;

				if (empoweredAnimMod == null)
				{
					empoweredAnimMod = new NumVarStatMod(skillID, 0.5f, 10, VarStatModType.Multiplicative, false);
				}

				currentSM.animSpeedHandler.Modify(empoweredAnimMod, true);
			}
		}
	}

	public class SummonStoneWallState : SkillState
	{
		public StoneWall horWallPrefab;

		public StoneWall vertWallPrefab;

		/// <summary>
		/// Distance along the snapped facing direction at which the wall's targetVector is placed.
		/// </summary>
		private float travelDistance;

		public SummonStoneWallState(string stateName, FSM parentFSM, Player parentEntity) : base(stateName, parentFSM, parentEntity)
		{
			allowSelfTransition = false;
			horWallPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SummonedHorWall.prefab").GetComponent<StoneWall>();
			vertWallPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SummonedVertWall.prefab").GetComponent<StoneWall>();
			travelDistance = 4f;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			Vector3 unityVector = (Vector3)parent.inputDevice.GetAimVector();

			// Turning toward a non-zero aim first means the facingDirection read below reflects
			// the aim rather than the previous facing.
			if (unityVector != Vector3.zero)
			{
				parent.FaceTarget((Vector2)unityVector + (Vector2)parent.transform.position, 4, false);
			}

			parent.anim.PlayDirectional("PBAoE" + parent.facingDirection);
			// Snaps the aim to a cardinal direction; any facing other than Right, Left or Up
			// counts as Down.
			switch (parent.facingDirection)
			{
				case FacingDirection.Right:
					unityVector = Vector3.right;
					break;

				case FacingDirection.Left:
					unityVector = Vector3.left;
					break;

				case FacingDirection.Up:
					unityVector = Vector3.up;
					break;

				default:
					unityVector = Vector3.down;
					break;
			}

			StoneWall prefabToUse = horWallPrefab;

			// Facing left or right picks the vertical wall prefab; up and down keep the horizontal
			// one.
			if (parent.facingDirection == FacingDirection.Right || parent.facingDirection == FacingDirection.Left)
			{
				prefabToUse = vertWallPrefab;
			}

			// Spawns one unit from the hurt box and targets travelDistance units away, e.g. facing
			// up from (0,0) spawns at (0,1) with a target of (0,4).
			StoneWall stoneWall = UnityEngine.Object.Instantiate<StoneWall>(prefabToUse, parent.hurtBoxTransform.position + unityVector, prefabToUse.transform.rotation);
			stoneWall.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
			stoneWall.health.healthStat.SetInitialBaseValue(skillData.GetValue<int>("baseHealth", -1));
			stoneWall.deactivationTime = skillData.GetValue<float>("duration", -1);
			stoneWall.targetVector = parent.hurtBoxTransform.position + unityVector * travelDistance;
		}

		/// <summary>
		/// All spawning happens in OnEnter; Update only checks for an exit into another skill,
		/// running or idle.
		/// </summary>
		public override void Update()
		{
			ExitToSkillOrRunOrIdle();
		}
	}

	public class SummonSwordStorm : SkillState
	{
		public override string OnEnterAnimStr => parent.PBAoEAnimStr;

		public static string staticID = "SummonSwordStorm";

		private SwordStorm currentSS;

		private Vector2 spawnVec;

		/// <summary>
		/// Swords from the previous cast; they are reset and the list cleared at the next OnEnter
		/// before new swords are made.
		/// </summary>
		private List<SwordStorm> ssList = new List<SwordStorm>();

		public SummonSwordStorm(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			isMeleeSkill = true;
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// Execution runs immediately on entry, so the swords appear as the state starts.
			base.ExecuteSkill();
			foreach (SwordStorm ss in ssList)
			{
				if (ss != null)
				{
					ss.ResetProjectile();
				}
			}
			ssList.Clear();
			// Spawns 8 swords when empowered and 6 otherwise, centered on the attack origin.
			SummonSwords(parent.attackOriginTrans.position, IsEmpowered ? 8 : 6);
			CameraController.ShakeCamera(0.25f);
		}

		public void SummonSwords(Vector2 givenPosition, int givenCount)
		{
			// Sword i spawns at the circle offset for index i of givenCount, rotated along that
			// offset, then orbits attackOriginTrans at radius 1 starting from the offset's angle.
			for (int i = 0; i < givenCount; i++)
			{
				spawnVec = Globals.GetCirclePositionVector(givenCount, i);
				currentSS = (SwordStorm)Projectile.CreateProjectile(parent, SwordStorm.Prefab, (Vector3)(givenPosition + spawnVec), Globals.GetRotationQuaternion(spawnVec), null);
				currentSS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
				currentSS.trackTrans = parent.attackOriginTrans;
				currentSS.movement.orbit = true;
				currentSS.movement.orbitRadius = 1f;
				currentSS.movement.orbitSpeed = 5f;
				currentSS.movement.InitOrbitAngle(spawnVec, true);
				currentSS.isEmpowered = IsEmpowered;
				ssList.Add(currentSS);
			}
			// The particle burst and both sounds play once per call, not once per sword.
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(30, (Vector3)givenPosition, ParticleEffectOverrides.Radius1p5);
			SoundManager.PlayWithDistAndSPR("IceFormQuick", givenPosition);
			SoundManager.PlayWithDistAndSPR("IceDaggerBasic", givenPosition);
		}
	}

	public class SummonThunderWaveState : SkillState
	{
		public static string staticID = "SummonThunderWave";

		private ThunderWave currentTW;

		public SummonThunderWaveState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.55f, odPauseValue, 1f);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			// Level 2 when empowered and 1 otherwise, so currentLevel passed to the wave follows
			// empowerment.
			SetSkillLevel(IsEmpowered ? 2 : 1);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			// The wave spawns one input vector ahead of the player and travels along it.
			CreateThunderWave(parent.transform.position, inputVector);
		}

		private void CreateThunderWave(Vector2 givenPos, Vector2 givenVec)
		{
			currentTW = this.ChaosInst<ThunderWave>(ThunderWave.Prefab, givenPos + givenVec);
			currentTW.SetSkillData(parent.skillCategory, skillID, currentLevel);
			currentTW.moveVector = givenVec;
			currentTW.maxWaveCount = 6;
			currentTW.spacing = 2f;

			// Empowered waves differ only in spawn rate and in playing their sound once; count and
			// spacing stay at 6 and 2.
			if (IsEmpowered)
			{
				currentTW.spawnRate = 0.02f;
				currentTW.playSoundOnce = true;
			}
		}
	}

	public class SummonTornadoState : SkillState
	{
		public override string OnEnterAnimStr => parent.PBAoEAnimStr;

		public static string staticID = "SummonTornado";

		private Tornado currentST;

		/// <summary>
		/// Max hits per tornado: 5 normally, 7 when empowered, and copied to each tornado as it
		/// spawns.
		/// </summary>
		private int hitCount = 5;

		private UnityEngine.Vector2 spawnPosition;

		/// <summary>
		/// While true, Update skips base.Update, so the base state logic waits for the ultimate
		/// tornado sequence.
		/// </summary>
		private bool ultInProgress;

		public SummonTornadoState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			applyStopElementStatus = true;
			SetAnimTimes(0.15f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			hitCount = IsEmpowered ? 7 : 5;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			base.ExecuteSkill();
			spawnPosition = parent.attackOriginTrans.position;
			SpawnTornado(parent.attackOriginTrans.position);

			if (isUltimate)
			{
				// The coroutine runs on the player, not on this state, so it keeps running after
				// the state exits.
				parent.StartCoroutine(SummonControlnado(spawnPosition));
			}

			// Enemy floor collisions stay off for the whole state and are restored in OnExit.
			parent.ToggleEnemyFloorCollisions(false);
		}

		public override void Update()
		{
			if (ultInProgress)
			{
				return;
			}
			base.Update();
		}

		public override void OnExit()
		{
			base.OnExit();
			// Clearing the flag only stops steering; a running ultimate coroutine still spawns its
			// remaining tornadoes along the last inputVector.
			ultInProgress = false;
			parent.ToggleEnemyFloorCollisions(true);
		}

		private void SpawnTornado(Vector2 givenPosition)
		{
			currentST = this.ChaosInst<Tornado>(Tornado.Prefab, givenPosition);
			currentST.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
			currentST.maxHitCount = hitCount;
		}

		private IEnumerator SummonControlnado(Vector2 givenPosition)
		{
			// After a first wait of 0.125 s, each tick advances by inputVector times 2.5, 3, 3.5,
			// 4, then 4.5 and waits 0.1, 0.075, 0.05, 0.025, then 0 s. That spawns five more
			// tornadoes, spaced ever farther and sooner, 17.5 units in total for a unit input.
			var ultCounter = 0;
			var ultStopwatchID = ChaosStopwatch.Begin(0.125f);
			ultInProgress = true;

			while (ultCounter < 5)
			{
				// A dash cancel ends steering but not the loop; the remaining tornadoes still
				// spawn.
				if (ultInProgress && CancelToDash())
				{
					ultInProgress = false;
				}

				if (ChaosStopwatch.Check(ultStopwatchID))
				{
					ultCounter++;

					if (ultInProgress)
					{
						inputVector = GetInputVector(false, true, true);
					}

					givenPosition += inputVector * (2f + ultCounter * 0.5f);
					SpawnTornado(givenPosition);
					ultStopwatchID = ChaosStopwatch.Begin((5 - ultCounter) * 0.025f);
				}
				// Yields once per frame so the stopwatch is polled every frame.
				yield return null;
			}
			ultInProgress = false;
			yield break;
		}
	}

	public class SummonTumbleFistState : SkillState
	{
		public static string staticID = "SummonTumbleFist";

		private TumbleFist currentTF;

		private Attack currentAtk;

		private bool tumbleFistCreated;

		private bool gustFistStarted;

		private bool gustFistCreated;

		/// <summary>
		/// 8 normally and 12 when empowered; the ultimate doubles this into calcCount.
		/// </summary>
		private int hitCount = 8;

		/// <summary>
		/// Hits per fist; it also sets the cast duration (calcCount - 1) * hitInterval, e.g. 8 hits
		/// give 0.525 s and 24 give 1.725 s.
		/// </summary>
		private int calcCount = 1;

		private static float hitInterval = 0.075f;

		private static float holdRange = 1.5f;

		/// <summary>
		/// Ultimate fists start at this radius and shrink to holdRange as the cast timer runs out.
		/// </summary>
		private static float ultHoldRange = 2f;

		private int durationStopwatchID;

		private float calcHoldRange;

		private Vector2 targetVector;

		private Vector2 atkPosition;

		private NumVarStatMod atkMoveMod;

		private NumVarStatMod finalAtkMoveMod;

		private const int ultCount = 4;

		private float ultLerpVal;

		/// <summary>
		/// currentTF ends up as the main fist, because HandleWindup creates it after these four.
		/// </summary>
		private TumbleFist[] ultFists = new TumbleFist[ultCount];

		public SummonTumbleFistState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			isMeleeSkill = true;
			SetAnimTimes(0.45f, 0.6f, 0.3f, 0.6f, 0.8f, 1f);
			// Both mods use staticID as their ID, which OnExit passes to RemoveMod.
			atkMoveMod = new NumVarStatMod(staticID, 10f, 10, VarStatModType.OverrideWithMods);
			finalAtkMoveMod = new NumVarStatMod(staticID, 16f, 10, VarStatModType.OverrideWithMods);
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			hitCount = IsEmpowered ? 12 : 8;
		}

		/// <summary>
		/// A missing fist is inactive, and an existing one stays active until its attackCompleted
		/// is set.
		/// </summary>
		private bool TumbleFistActive => currentTF != null && !currentTF.attackCompleted;

		public override string OnEnterAnimStr => parent.BackhandAnimStr;

		public override void OnEnter()
		{
			// The ultimate skips straight to the hold time of the animation and doubles the hit
			// count.
			if (isUltimate)
			{
				animStartTime = animHoldTime;
				calcCount = hitCount * 2;
			}
			else
			{
				animStartTime = 0.45f;
				calcCount = hitCount;
			}
			base.OnEnter();
			parent.ToggleEnemyFloorCollisions(false);
			tumbleFistCreated = false;
			gustFistStarted = false;
			gustFistCreated = false;
			// The aim is seeded from input at entry, and the player is moved along it with the
			// atkMoveMod speed override.
			targetVector = inputVector;
			parent.movement.moveSpeedStat.AddMod(atkMoveMod);
			parent.movement.moveVector = targetVector;
			parent.movement.MoveToMoveVector(0f);
		}

		public override void FixedUpdate()
		{
			// Each physics step with the main fist active, the aim is steered and the fist is
			// pinned holdRange ahead of the attack origin.
			if (TumbleFistActive)
			{
				UpdateTargetVector();
				atkPosition = parent.attackOriginTrans.position;
				currentTF.transform.position = atkPosition + targetVector * holdRange;

				if (isUltimate)
				{
					// ultLerpVal is the elapsed fraction of the cast timer. The extra fists slide
					// from spread circle positions at radius 2 toward the aim direction at 1.5,
					// e.g. halfway gives radius 1.75.
					ultLerpVal = ChaosStopwatch.GetTimePercentage(durationStopwatchID);
					calcHoldRange = Mathf.Lerp(ultHoldRange, holdRange, ultLerpVal);

					for (int i = 0; i < ultCount; i++)
					{
						if (ultFists[i] != null)
						{
							ultFists[i].transform.position = atkPosition + calcHoldRange * Vector2.Lerp(
								Globals.GetRotatedCircleVector(5, i + 1, targetVector), targetVector, ultLerpVal).normalized;
						}
					}
				}
			}
		}

		/// <summary>
		/// The windup returns early while the fist is active or a dash cancel fires. The next call
		/// ends the fists, plays the forehand and lunges with finalAtkMoveMod. Later calls wait
		/// until animExecTime has played, then create the gust fist once and fall through to
		/// base.ExecuteSkill.
		/// </summary>
		public override void ExecuteSkill()
		{
			if (HandleWindup())
			{
				return;
			}

			if (!gustFistStarted)
			{
				gustFistStarted = true;
				EndAllAttacks();
				parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, 0.15f);
				parent.movement.moveSpeedStat.AddMod(finalAtkMoveMod);
				parent.movement.moveVector = targetVector;
				parent.movement.MoveToMoveVector(0f);
				return;
			}
			else if (!gustFistCreated)
			{
				if (!parent.anim.AnimPlayed(animExecTime))
				{
					return;
				}
				gustFistCreated = true;
				parent.movement.EndMovement();
				CreateGustFist(parent.attackOriginTrans.position, targetVector);
			}
			base.ExecuteSkill();
		}

		public override void OnExit()
		{
			base.OnExit();
			parent.ToggleEnemyFloorCollisions(true);
			// Removes the move mods by ID, ends the cast bar, hides the prompt and stops any
			// unfinished fists, so an early exit leaves nothing running.
			parent.movement.moveSpeedStat.RemoveMod(staticID);
			parent.hud.castBar.EndCast();
			parent.overheadPrompt.HidePrompt("ShakeAnalog");
			EndAllAttacks();
		}

		/// <summary>
		/// On the first call it spawns the fists and starts the cast timer and bar. It returns true
		/// while the windup should continue, which means either a dash cancel or an active main
		/// fist.
		/// </summary>
		private bool HandleWindup()
		{
			if (!tumbleFistCreated)
			{
				tumbleFistCreated = true;
				atkPosition = parent.attackOriginTrans.position;

				if (isUltimate)
				{
					for (var i = 0; i < ultCount; i++)
					{
						ultFists[i] = CreateTumbleFist(atkPosition + ultHoldRange * Globals.GetRotatedCircleVector(5, i + 1, targetVector));
						ultFists[i].light.enabled = false;
					}
				}
				CreateTumbleFist(atkPosition + targetVector * holdRange);
				CameraController.ShakeCamera(0.25f);
				parent.overheadPrompt.PlayShakeAnalog(2f);
				// The timer is (calcCount - 1) * hitInterval long, the span from the first hit to
				// the last.
				durationStopwatchID = ChaosStopwatch.Begin((calcCount - 1) * hitInterval);
				parent.hud.castBar.StartCast(durationStopwatchID, false);
			}

			if (!gustFistStarted)
			{
				parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animHoldTime);
			}

			if (CancelToDash())
			{
				return true;
			}
			return TumbleFistActive;
		}

		private void UpdateTargetVector()
		{
			inputVector = GetInputVector(false, true, false);

			// Zero input keeps the previous aim unchanged.
			if (inputVector == Vector2.zero)
			{
				return;
			}
			// Input is added at 5 * fixedDeltaTime and the result renormalized, so the aim turns
			// gradually, e.g. 0.1 of the input per 0.02 s step.
			targetVector = (targetVector + inputVector * 5f * Time.fixedDeltaTime).normalized;
			parent.FaceTarget((Vector2)parent.transform.position + targetVector, 4, false);
		}

		private TumbleFist CreateTumbleFist(Vector2 givenPosition)
		{
			currentTF = this.ChaosInst<TumbleFist>(TumbleFist.Prefab, givenPosition);
			currentTF.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
			currentTF.hitCount = calcCount;
			currentTF.hitInterval = hitInterval;
			return currentTF;
		}

		private void CreateGustFist(Vector2 givenPosition, Vector2 givenVector)
		{
			currentAtk = this.ChaosInst<Attack>(Attack.CirclePrefab, givenPosition + givenVector);
			// Level 4 for the ultimate, 3 when empowered and 2 otherwise; the circle is scaled 3x,
			// knocks back along the aim and is destroyed after 0.125 s.
			currentAtk.SetAttackInfo(parent.skillCategory, skillID, 
				isUltimate ? 4 : (IsEmpowered ? 3 : 2), 
				isUltimate);
			currentAtk.knockbackOverwriteVector = givenVector;
			currentAtk.transform.localScale *= 3f;
			UnityEngine.Object.Destroy(currentAtk.gameObject, 0.125f);
		}

		private void EndAllAttacks()
		{
			// Only fists whose attack hasn't completed are stopped; the extra fists are checked
			// only in ultimate casts.
			if (TumbleFistActive)
			{
				currentTF.StopAttack();
			}

			if (isUltimate)
			{
				for (var i = 0; i < ultCount; i++)
				{
					if (ultFists[i] != null && !ultFists[i].attackCompleted)
					{
						ultFists[i].StopAttack();
					}
				}
			}
		}
	}

	public class SummonTurretState : SkillState
	{
		public static string staticID = "SummonTurret";

		/// <summary>
		/// Static and shared, reassigned by each constructor.
		/// </summary>
		public static GameObject turretPrefab;

		private Turret currentST;

		public SummonTurretState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			SetAnimTimes(0f, 0.2f, 0.4f, 0.8f, 0.9f, 1f);
			turretPrefab = ChaosBundle.Get("Assets/Prefabs/Allies/Turret.prefab");
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			currentST = this.ChaosInst<Turret>(turretPrefab, GetAvailableNearbyLocation(parent.transform.position, false, true));
			GameObject turretObj = currentST.gameObject;
			// The name is suffixed with the skill category, and the object goes into
			// playerSummonsList so the player keeps a reference to it.
			turretObj.name = turretObj.name + parent.skillCategory;
			currentST.skillCategory = parent.skillCategory;
			currentST.skillID = skillID;
			currentST.isEnemy = false;
			currentST.parentPlayer = parent;
			parent.playerSummonsList.Add(currentST.gameObject);
		}
	}

	public class SwordThrowState : ProjectileAttackState
	{
		public static string staticID = "SwordThrow";

		/// <summary>
		/// Indexed by (int)(ultCounter * 0.5), so counters 1 through 7 map to indexes 0, 1, 1, 2,
		/// 2, 3, 3.
		/// </summary>
		private static float[] ultArcBias = new[] { 0f, 0.5f, 0.75f, 1.125f };

		private SwordThrowProjectile currentST;

		private int ultStopwatchID;

		private bool ultTimerStarted;

		private int ultCounter;

		/// <summary>
		/// Flips after each arcing throw, so successive ultimate boomerangs alternate sides.
		/// </summary>
		private bool positiveArc = true;

		/// <summary>
		/// One stopwatch instance is shared by every ultimate projectile that receives it.
		/// </summary>
		private ChaosQuickStopwatch ultDelayStopwatch = new ChaosQuickStopwatch(0.25f);

		public SwordThrowState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			// The cooldown starts in ExecuteSkill instead: at once for a normal throw, and only
			// when the ultimate stopwatch reports Done.
			startCooldownOnEnter = false;
			useSmartCD = true;
			SetAnimTimes(0.2f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);
		}

		public override void OnEnter()
		{
			base.OnEnter();

			if (isUltimate)
			{
				ultTimerStarted = false;
			}
		}

		public override void ExecuteSkill()
		{
			if (isUltimate)
			{
				// Set up once per cast: the counter restarts at 1 and a repeating stopwatch begins
				// with a 0.125 s interval.
				if (!ultTimerStarted)
				{
					ultTimerStarted = true;
					ultCounter = 1;
					ultStopwatchID = ChaosStopwatch.Begin(0f, true, 0.125f, 5);
				}

				switch (ChaosStopwatch.CheckInterval(ultStopwatchID))
				{
					case StopwatchState.Running:
					{
						break;
					}

					// Each Ready tick throws one arcing boomerang using the next hand's animation.
					case StopwatchState.Ready:
					{
						parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
						CreateWindBoomerang(inputVector, true, (int)(ultCounter * 0.5f));
						ultCounter++;
						break;
					}

					case StopwatchState.Done:
					{
						base.ExecuteSkill();
						StartCooldownTimer(-1f, true);
						break;
					}
				}
				// Checked on every call, so a dash can cut the ultimate volley short.
				CancelToDash(false);
			}
			else
			{
				base.ExecuteSkill();
				StartCooldownTimer(-1f, true);

				CreateWindBoomerang(inputVector);
				// A normal throw is one straight boomerang plus two particles at its spawn point.
				PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(2, (Vector3)((Vector2)parent.attackOriginTrans.position + inputVector));
				CameraController.ShakeCamera(0.25f);
			}
		}

		private void CreateWindBoomerang(Vector2 givenVector, bool givenArc = false, int givenCount = 0)
		{
			currentST = (SwordThrowProjectile)CreateProjectile(SwordThrowProjectile.Prefab,
				(Vector3)((Vector2)parent.attackOriginTrans.position + givenVector));
			currentST.parentTrans = parent.attackOriginTrans;

			currentST.isEmpowered = IsEmpowered;

			if (givenArc)
			{
				currentST.useArc = true;
				currentST.positiveArc = positiveArc;
				positiveArc = !positiveArc;
				currentST.empoweredStopwatch = ultDelayStopwatch;
				currentST.arcBias = ultArcBias[givenCount];
				// positiveArc has already flipped here, so the rotation sign follows the new
				// value; the rotation is givenCount steps on a 24-point circle.
				givenVector = Globals.GetRotatedCircleVector(24, positiveArc ? -givenCount : givenCount, givenVector);
			}
			FireProjectile(currentST, givenVector, audioString: "GaleBoomerang");
		}
	}

	public partial class TeleStrikeState : SkillState
	{
		/// <summary>
		/// Static, so it is loaded only by the first constructor that finds it null.
		/// </summary>
		private static GameObject tsPrefab;

		private bool playerMarkerStatus;

		private List<GameObject> targetsInArea;

		private GameObject targetObj;

		private Entity targetEntity;

		private Vector3 targetPosition;

		/// <summary>
		/// Each entry carries a stopwatchID; Update spawns a tele-strike for an entry whenever its
		/// interval is Ready.
		/// </summary>
		private List<TSHVars> tshList;

		private Vector2 startPosition;

		private Vector2 endPosition;

		private Vector2 atkStartPos;

		private Vector2 currentPosition;

		private bool atkStarted;

		private bool atkCompleted;

		private bool targetHit;

		private bool retCompleted;

		private float moveLerpValue;

		private int hitCount = 4;

		private Attack currentAtk;

		private ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(0.125f);

		private ChaosQuickStopwatch endStopwatch = new ChaosQuickStopwatch(0.15f);

		private BoolVarStatMod airborneStatMod;

		public TeleStrikeState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
		{
			hasSignatureVariant = true;
			isMeleeSkill = true;
			isMovementSkill = true;
			airborneStatMod = new BoolVarStatMod(skillID, true, 1);
			tshList = new List<TSHVars>();

			if (tsPrefab == null)
			{
				tsPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/TeleStrike.prefab");
			}
		}

		public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
		{
			base.SetEmpowered(givenStatus, givenMod);
			hitCount = IsEmpowered ? 6 : 4;
		}

		public override void OnEnter()
		{
			BaseOnEnter();
			inputVector = GetInputVector(true, true, true);
			parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, 0.5f);
			atkStarted = false;
			atkCompleted = false;
			targetHit = false;
			retCompleted = false;
			startPosition = parent.transform.position;
			// The end point comes from a linecast of up to 6 units along the input against the
			// wall and obstacle layers; the return later lerps from it back to startPosition.
			endPosition = Globals.GetLinecastVector(startPosition,
				startPosition + inputVector * 6f, ChaosCollisions.layerAllWallAndObst);
		}

		public override void Update()
		{
			// Nothing runs until targetHit is true; after that the phases are strikes, then the
			// return move, then the slide.
			if (!targetHit)
			{
				return;
			}
			currentPosition = parent.transform.position;

			if (!atkCompleted)
			{
				// Assumed finished, then reset to false by any entry still Running or one that
				// spawns a strike; the attack ends only when every entry is Done or found no
				// target.
				atkCompleted = true;

				for (var i = 0; i < tshList.Count; i++)
				{
					switch (ChaosStopwatch.CheckInterval(tshList[i].stopwatchID))
					{
						case StopwatchState.Running:
						{
							atkCompleted = false;
							break;
						}

						case StopwatchState.Ready:
						{
							targetPosition = GetTargetPosition(currentPosition, atkRange);

							// A zero position means no target in range, so this entry spawns
							// nothing and does not keep the attack open.
							if (targetPosition == Vector3.zero)
							{
								break;
							}

							SpawnNewTeleStrike(tshList[i], targetPosition);
							atkCompleted = false;
							break;
						}

						case StopwatchState.Done:
						{
							break;
						}
					}
				}

				if (atkCompleted)
				{
					// Starts the 0.15 s return timer that drives the next phase.
					endStopwatch.IsRunning = true;
					SoundManager.PlayAudioWithDistance("BallLightningEnd", atkStartPos);
				}
			}
			else if (!retCompleted)
			{
				// Moves from endPosition back to startPosition over endStopwatch's 0.15 s and
				// finishes once the fraction reaches 1.
				moveLerpValue = endStopwatch.TimePercentage;
				parent.rigidbody2D.MovePosition(Vector2.Lerp(endPosition, startPosition, moveLerpValue));
				retCompleted = moveLerpValue >= 1f;
			}
			else
			{
				// Faces and dashes opposite the input, then hands off to SlideState.
				parent.FaceTarget(currentPosition - inputVector, 4, false);
				parent.movement.dashVector = -inputVector;
				parent.movement.moveVector = -inputVector;
				parent.movement.MoveToMoveVector(0f);
				fsm.ChangeState(SlideState.staticID);
			}
		}
	}
}
