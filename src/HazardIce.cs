/*
 * Ice hazard that spawns Blizzard areas and shows casting circles around them. In Always mode it
 * replaces the base collider pulse with a new blizzard each time recastStopwatch stops. Otherwise
 * windup draws a dim circle over ccDrawTime, and activation spawns a blizzard under a spinning
 * full-colour circle.
 */
using UnityEngine;

public class HazardIce : Hazard
{
	public GameObject snowEmitter;

	public GameObject areaSprite;

	public ParticleSystem windupEmitter;

	private Blizzard currentBL;

	private bool altLevel;

	private CastingCircle currentCC;

	private ChaosQuickStopwatch recastStopwatch = new ChaosQuickStopwatch(2f);

	private float duration = 2f;

	private int maxHitCount = 8;

	public bool useCastingCircle = true;

	private float ccDrawTime = 1f;

	public override void Awake()
	{
		base.Awake();
		// ccDrawTime matches the windup length of the chosen timer: 1 s for Global, 0.75 s for
		// either alternating cycle and windupTime for Local.
		switch (timerType)
		{
		case Hazard.TimerType.Global:
			ccDrawTime = 1f;
			break;
		case Hazard.TimerType.GlobalAlt:
			ccDrawTime = 0.75f;
			break;
		case Hazard.TimerType.GRapidAlt:
			ccDrawTime = 0.75f;
			break;
		case Hazard.TimerType.Local:
			ccDrawTime = windupTime;
			break;
		}
		// Awake runs before Initialize forces Trigger hazards to Local, so the trigger case is
		// checked separately.
		if (activationType == Hazard.ActivationType.Trigger)
		{
			ccDrawTime = windupTime;
		}
	}

	public override void OnWindup()
	{
		windupEmitter.Play();
		SetCastingCircleStatus(givenStatus: true);
	}

	public override void OnActivated()
	{
		windupEmitter.Stop();
		CreateBlizzard();
		SetCastingCircleStatus(givenStatus: false);
		SetCastingCircleStatus(givenStatus: true, spinMode: true);
	}

	public override void OnDeactivated()
	{
		windupEmitter.Stop();
		SetCastingCircleStatus(givenStatus: false);
	}

	public override void FixedUpdate()
	{
		if (activationType == Hazard.ActivationType.Always)
		{
			if (!recastStopwatch.IsRunning)
			{
				recastStopwatch.IsRunning = true;
				CreateBlizzard();
			}
		}
		else
		{
			base.FixedUpdate();
		}
	}

	private void CreateBlizzard()
	{
		// Flipped before use, so blizzards alternate skill level 2, 1, 2 and so on.
		altLevel = !altLevel;
		currentBL = Globals.ChaosInst<Blizzard>(Blizzard.Prefab, base.transform, base.transform.position);
		currentBL.attackBox.SetAttackInfo(hazardSkillCategory, skillID, altLevel ? 2 : 1);
		currentBL.duration = duration;
		currentBL.maxHitCount = maxHitCount;
		currentBL.showCastCircle = false;
	}

	private void SetCastingCircleStatus(bool givenStatus, bool spinMode = false)
	{
		// With useCastingCircle off, a true request falls through to resetting any existing
		// circle.
		if (useCastingCircle && givenStatus)
		{
			currentCC = CastingCirclePool.Spawn(spinMode ? "Spin" : "DrawInsideOut", base.transform.position, true, base.gameObject, true, false, 0f, 4f, 0f, spinMode ? CastingCircle.enemyColor : CastingCircle.enemyColorDim, spinMode ? 0f : ccDrawTime);
			currentCC.autoSpinColor = (spinMode ? CastingCircle.enemyColor : CastingCircle.enemyColorDim);
		}
		else if (currentCC != null)
		{
			currentCC.Reset(false);
		}
	}

	public override void Initialize()
	{
		// Shown before base.Initialize, because a Disabled hazard reaches Disable from there and
		// hides them again.
		snowEmitter.SetActive(value: true);
		areaSprite.SetActive(value: true);
		base.Initialize();
	}

	public override void Disable()
	{
		snowEmitter.SetActive(value: false);
		areaSprite.SetActive(value: false);
		base.Disable();
	}
}
