/*
 * Runs a hold-to-charge ground slam that grows a casting circle while held and, on release, sends
 * a grasping wave at each enemy inside the final radius. OnEnter fixes the radius at maximum when
 * empowered. Otherwise it starts at minimum with a scale stopwatch and cast bar, and OnEnter then
 * spawns the circle. HandleHoldButton grows the radius and sets holdReleased. ExecuteSkill plays
 * the slam effects, collects targets through GetTargets using calcRadius, and spawns one wave per
 * entity. The cooldown starts in ExecuteSkill, or in OnExit if the skill never executed. Both
 * paths release the circle, cast bar and loop audio.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Entity
{
	public class UseGraspingEarth : Player.SkillState
	{
		public static string staticID = "UseGraspingEarth";

		private float minRadius = 3f;

		private float maxRadius = 5f;

		private float calcRadius;

		private GraspingEarthWave currentWave;

		private CastingCircle castCircle;

		private AudioSource holdAudioSource;

		private Vector2 currentPosition;

		/// <summary>
		/// Minimum hold time: a release is not honoured until this 0.125 s stopwatch has stopped.
		/// </summary>
		private ChaosQuickStopwatch castStopwatch = new ChaosQuickStopwatch(0.125f);

		private ChaosQuickStopwatch scaleStopwatch = new ChaosQuickStopwatch(0.35f);

		private ChaosQuickStopwatch emitStopwatch = new ChaosQuickStopwatch(0.25f);

		public override string OnEnterAnimStr
		{
			get
			{
				return parent.GSlamAnimStr;
			}
		}

		public UseGraspingEarth(FSM parentFSM, Player parentEntity)
			: base(staticID, parentFSM, parentEntity)
		{
			disableStartCooldown = true;
			isHoldSkill = true;
			SetAnimTimes(0f, 0f, 0.3f, 0.8f, 0.9f);
		}

		public override void OnEnter()
		{
			base.OnEnter();
			if (IsEmpowered)
			{
				calcRadius = maxRadius;
			}
			else
			{
				calcRadius = minRadius;
				scaleStopwatch.IsRunning = true;
				parent.hud.castBar.StartCast(scaleStopwatch.ID, true);
			}
			castCircle = CastingCirclePool.Spawn("Spin", parent.transform.position, false, null, true, false, 0f, calcRadius, calcRadius, CastingCircle.defaultColor, 0f);
			castStopwatch.IsRunning = true;
		}

		public override void HandleHoldButton()
		{
			parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animHoldTime);
			// A tap released at 0.05 s is only treated as released on a call made after the 0.125
			// s stopwatch has stopped.
			holdReleased = (!castStopwatch.IsRunning && !parent.inputDevice.GetButton("Skill" + skillSlot));
			holdAudioSource = SoundManager.PlayIfNotPlaying("EarthLoop", holdAudioSource, parent.transform, false, -1f, -1f);
			if (!IsEmpowered)
			{
				// Grows from 3 to 5 over 0.35 s; at 0.175 s the radius is 4.
				calcRadius = Mathf.Lerp(minRadius, maxRadius, (float)scaleStopwatch.TimePercentage);
				castCircle.SetUnitSize(calcRadius);
			}
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			StartCooldownTimer(-1f, true);
			parent.anim.PlayDirectional(parent.GSlamAnimStr, -1, animExecTime);
			parent.hud.castBar.EndCast();
			// The circle is nulled after reset so OnExit does not reset it a second time.
			if (castCircle != null)
			{
				castCircle.Reset(false);
				castCircle = null;
			}
			currentPosition = parent.transform.position;
			PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, currentPosition, RockMedDebrisEmitter.FloorExplosionOverride, null, 0f, null);
			PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition, null, null, 0f, null, null);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 1f, 6f, -1f, currentPosition, null);
			SoundManager.PlayWithDistAndSPR("GroundSlam", currentPosition, 1f);
			CameraController.ShakeCamera(1f, false);
			List<GameObject> targets = GetTargets();
			foreach (GameObject item in targets)
			{
				// Skips destroyed objects; a missing Entity component is handled by
				// CreateGraspingWave returning early.
				if (!(item == null))
				{
					CreateGraspingWave(item.GetComponent<Entity>());
				}
			}
			StopAudio();
		}

		public override void OnExit()
		{
			// disableStartCooldown is set in the constructor, so a cast cancelled before executing
			// starts its cooldown here instead of in ExecuteSkill.
			if (!skillExecuted)
			{
				StartCooldownTimer(-1f, true);
			}
			base.OnExit();
			parent.hud.castBar.EndCast();
			if (castCircle != null)
			{
				castCircle.Reset(false);
				castCircle = null;
			}
			StopAudio();
		}

		private void StopAudio()
		{
			if (holdAudioSource != null)
			{
				holdAudioSource.Stop();
				holdAudioSource = null;
			}
		}

		private List<GameObject> GetTargets()
		{
			return Entity.GetAllTargetsInRange(GameController.enemies, parent.transform.position, calcRadius, false, parent.playerSummonsList, parent.gameObject, true);
		}

		private void CreateGraspingWave(Entity givenEntity)
		{
			if (givenEntity == null)
			{
				return;
			}
			currentWave = this.ChaosInst<GraspingEarthWave>(GraspingEarthWave.Prefab, parent.transform.position, null, null);
			currentWave.SetSkillData(parent.skillCategory, skillID, -1, false, false);
			// currentWave only keeps the most recently created wave; each wave is given its own
			// target.
			currentWave.targetEntity = givenEntity;
			currentWave.isEmpowered = IsEmpowered;
		}
	}
}
