/*
 * Drives a fire-themed beam on top of Beam: on start it plays the activation animation and sound,
 * reshapes the tip and start sprites, and places two particle emitters either side of the beam.
 * Each range update stretches both emitters to half the current range and enables their emission
 * once. StopBeam shuts off audio, plays the disable animation and dumps a final burst sized to the
 * range. A static AudioSource keeps one looping sound handle shared by every FireBeam instance.
 */
using UnityEngine;
using System;

public class FireBeam : Beam {
	public Transform fireEmitterLeftTrans;
	public Transform fireEmitterRightTrans;
	public ParticleSystem leftPSys;
	public ParticleSystem rightPSys;

	public static GameObject Prefab { get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireBeam.prefab"); } }
	private static GameObject prefab;
	/// <summary>
	/// Static, so all beams share one loop and a second beam reuses the first beam's source while
	/// it plays.
	/// </summary>
	private static AudioSource beamAudio;

	/// <summary>
	/// ShapeModule and EmissionModule are Unity handles, so setting a property on these copies
	/// changes the live particle system.
	/// </summary>
	private ParticleSystem.ShapeModule leftShapeMod;
	private ParticleSystem.ShapeModule rightShapeMod;
	private ParticleSystem.EmissionModule leftEmitMod;
	private ParticleSystem.EmissionModule rightEmitMod;
	private bool emitEnabled;
	private float ogBeamThickness = 1;

	public override void Start() {
		base.Start();
		anim.Play("Active", -1, 0);
		SoundManager.PlayAudioWithDistance("VacuumExplosion", originTrans: transform, maxDistFromListener: 24, overridePitch: UnityEngine.Random.Range(0.85f, 0.95f));

		ogBeamThickness = beamThickness;
		// The tip takes its current x scale times 1.25 on both axes, e.g. x 0.8 gives (1, 1, 1).
		beamTipTrans.localScale = new(beamTipTrans.localScale.x * 1.25f, beamTipTrans.localScale.x * 1.25f, 1);
		beamStartObj.transform.localScale = new(beamStartObj.transform.localScale.x, beamStartObj.transform.localScale.x, 1);

		// Emitters sit 0.1 beam thickness either side of center, e.g. thickness 2 puts them at
		// ±0.2.
		fireEmitterLeftTrans.localPosition = new(-0.1f * beamThickness, fireEmitterLeftTrans.localPosition.y, fireEmitterLeftTrans.localPosition.z);
		fireEmitterRightTrans.localPosition = new(0.1f * beamThickness, fireEmitterLeftTrans.localPosition.y, fireEmitterLeftTrans.localPosition.z);

		leftShapeMod = leftPSys.shape;
		rightShapeMod = rightPSys.shape;

		destroyDelay = 1;

		PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(6, transform.position);
	}

	/// <summary>
	/// Only the loop sound is maintained here, and only while the beam is active.
	/// </summary>
	public override void Update() {
		if(beamActive)
			HandleAudio();
	}

	public override void UpdateRangeVars() {
		base.UpdateRangeVars();
		if(!beamActive)
			return;

		// Placing emitters at half range with a half-range shape radius spreads particles over the
		// beam's full length, e.g. range 10 gives y 5 and radius 5.
		fireEmitterLeftTrans.transform.localPosition = new(fireEmitterLeftTrans.transform.localPosition.x, currentRange * 0.5f, fireEmitterLeftTrans.transform.localPosition.z);
		fireEmitterRightTrans.transform.localPosition = new(fireEmitterRightTrans.transform.localPosition.x, currentRange * 0.5f, fireEmitterRightTrans.transform.localPosition.z);

		if(!emitEnabled) {
			InitEmission();
		}

		leftShapeMod.radius = currentRange * 0.5f;
		rightShapeMod.radius = currentRange * 0.5f;
	}

	/// <summary>
	/// Runs its body once per beam; emitEnabled stops emission being fetched and re-enabled every
	/// range update.
	/// </summary>
	void InitEmission() {
		if(emitEnabled) {
			return;
		}
		leftEmitMod = leftPSys.emission;
		rightEmitMod = rightPSys.emission;
		leftEmitMod.enabled = true;
		rightEmitMod.enabled = true;
		emitEnabled = true;
	}

	public override void StopBeam() {
		base.StopBeam();
		HandleAudio(false);
		anim.Play("Disable", -1, 0);
		// Emission must be on for the final burst even if the beam stopped before any range update
		// ran.
		if(!emitEnabled) {
			InitEmission();
		}
		leftPSys.Stop();
		rightPSys.Stop();

		leftPSys.transform.localPosition = new(0, leftPSys.transform.localPosition.y, leftPSys.transform.localPosition.z);
		rightPSys.transform.localPosition = new(0, rightPSys.transform.localPosition.y, rightPSys.transform.localPosition.z);
		// Burst size is range times 0.7, truncated, e.g. range 10 emits 7 particles from each
		// side.
		rightPSys.Emit((int)(currentRange * 0.7f));
		leftPSys.Emit((int)(currentRange * 0.7f));
	}

	/// <summary>
	/// true restarts the loop when it has no source or it stopped; false stops it and clears the
	/// shared handle.
	/// </summary>
	void HandleAudio(bool status = true) {
		if(status) {
			if(beamAudio == null || !beamAudio.isPlaying)
				beamAudio = SoundManager.PlayAudioWithDistance("IgnitionOrbLoop", transform.position, maxDistFromListener: 24);
		}
		else {
			if(beamAudio != null) {
				beamAudio.Stop();
				beamAudio = null;
			}
		}
	}
}
