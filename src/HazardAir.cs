/*
 * Wind hazard that swaps its idle and windup particle emitters with each phase and, on activation,
 * spawns a single-hit tornado parented to itself.
 */
using UnityEngine;

public class HazardAir : Hazard
{
	private ParticleSystem deactivatedEmitter;

	private ParticleSystem windupEmitter;

	private Tornado currentTO;

	private static Vector3 offset = new Vector3(0f, 1f, 0f);

	public override void Awake()
	{
		base.Awake();
		deactivatedEmitter = base.transform.Find("DeactivatedEmitter").GetComponent<ParticleSystem>();
		windupEmitter = base.transform.Find("WindupEmitter").GetComponent<ParticleSystem>();
	}

	public override void OnWindup()
	{
		Vector2? position = base.transform.position;
		SoundManager.PlayAudioWithDistance("WindWindup", position, null, 18f, -1f, 1f, false);
		deactivatedEmitter.Stop();
		windupEmitter.Play();
	}

	public override void OnActivated()
	{
		deactivatedEmitter.Stop();
		windupEmitter.Stop();
		CreateTornado();
	}

	public override void OnDeactivated()
	{
		deactivatedEmitter.Play();
		windupEmitter.Stop();
	}

	/// <summary>
	/// base.Disable calls OnDeactivated, which restarts the idle emitter, so it is stopped again
	/// afterwards.
	/// </summary>
	public override void Disable()
	{
		base.Disable();
		deactivatedEmitter.Stop();
	}

	private void CreateTornado()
	{
		// Spawned one unit above the hazard; the Attack animation starts at normalized time 1, its
		// end.
		currentTO = Globals.ChaosInst<Tornado>(Tornado.Prefab, base.transform, base.transform.position + offset);
		currentTO.attackBox.SetAttackInfo(hazardSkillCategory, skillID);
		currentTO.maxHitCount = 1;
		currentTO.useCamShake = false;
		currentTO.anim.Play("Attack", -1, 1f);
	}
}
