/*
 * Fire hazard that shows one of three emitters per phase and enables its blocking collider only
 * while Activated. It also keeps one looping burn sound that matches the phase. Start and end
 * sounds are skipped while the loading screen is up.
 */
using UnityEngine;

public class HazardFire : Hazard
{
	private ParticleSystem deactivatedEmitter;

	private ParticleSystem windupEmitter;

	private ParticleSystem activatedEmitter;

	private AudioSource burnAudio;

	private Collider2D obstCol;

	/// <summary>
	/// Volume passed to every sound this hazard starts.
	/// </summary>
	private float overrideVol = 0.15f;

	public override void Awake()
	{
		base.Awake();
		deactivatedEmitter = base.transform.Find("DeactivatedEmitter").GetComponent<ParticleSystem>();
		windupEmitter = base.transform.Find("WindupEmitter").GetComponent<ParticleSystem>();
		activatedEmitter = base.transform.Find("ActivatedEmitter").GetComponent<ParticleSystem>();
		// The Collider child is separate from the base class's trigger and attack colliders.
		obstCol = base.transform.Find("Collider").GetComponent<Collider2D>();
	}

	public override void OnWindup()
	{
		deactivatedEmitter.Stop();
		windupEmitter.Play();
		activatedEmitter.Stop();
		obstCol.enabled = false;
		SetAudioStatus(givenStatus: true, isWarmup: true);
	}

	public override void OnActivated()
	{
		deactivatedEmitter.Stop();
		windupEmitter.Stop();
		activatedEmitter.Play();
		obstCol.enabled = true;
		if (!LoadingScreen.loading)
		{
			string name = "FireWallStart";
			Vector2? position = base.transform.position;
			SoundManager.PlayAudioWithDistance(name, position, null, 24f, overrideVol, SoundManager.StandardPitchRange, false);
		}
		SetAudioStatus(givenStatus: true);
	}

	public override void OnDeactivated()
	{
		deactivatedEmitter.Play();
		windupEmitter.Stop();
		activatedEmitter.Stop();
		obstCol.enabled = false;
		if (!LoadingScreen.loading)
		{
			string name = "FireBlastODEnd";
			Vector2? position = base.transform.position;
			SoundManager.PlayAudioWithDistance(name, position, null, 24f, overrideVol, SoundManager.StandardPitchRange, false);
		}
		SetAudioStatus();
	}

	/// <summary>
	/// Stops any loop already playing before starting another, so at most one burn loop is held.
	/// Windup plays FireWallLoop, activation swaps it for FireBlastODLoop, and deactivation only
	/// stops it.
	/// </summary>
	private void SetAudioStatus(bool givenStatus = false, bool isWarmup = false)
	{
		if (burnAudio != null)
		{
			burnAudio.Stop();
			burnAudio = null;
		}
		if (givenStatus)
		{
			burnAudio = SoundManager.PlayIfNotPlaying(isWarmup ? "FireWallLoop" : "FireBlastODLoop", burnAudio, base.transform, false, -1f, overrideVol);
		}
	}
}
