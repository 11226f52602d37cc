/*
 * Launches a FireWall of moving waves from the hazard along attackVector. OnWindup normalizes the
 * direction and fixes the spawn point half a unit ahead, and OnActivated spawns the wall there.
 * The wall therefore uses whatever point the last windup computed.
 */
using UnityEngine;

public class HazardFireWall : Hazard
{
	private FireWall currentFW;

	private Vector2 calcVector;

	private ParticleSystem windupEmitter;

	private AudioSource burnAudio;

	public int waveCount = 10;

	public float waveDuration = 1f;

	public float waveSpacing = 0.75f;

	public Vector2 spawnVector;

	public Vector2 attackVector;

	public override void Awake()
	{
		base.Awake();
		Transform transform = base.transform.Find("WindupEmitter");
		// The windup emitter child is optional; every use checks it first.
		if ((bool)transform)
		{
			windupEmitter = transform.GetComponent<ParticleSystem>();
		}
	}

	public override void Start()
	{
		base.Start();
		spawnVector = base.transform.position;
	}

	public override void OnDeactivated()
	{
		if ((bool)windupEmitter)
		{
			windupEmitter.Stop();
		}
		SetAudioStatus();
	}

	public override void OnWindup()
	{
		// Normalize changes the serialized field itself. For example, spawn (3,4) with
		// attackVector (0,2) gives (0,1) and calcVector (3,4.5). A zero vector stays zero, which
		// puts the point on the spawn position.
		attackVector.Normalize();
		calcVector = spawnVector + attackVector * 0.5f;
		if ((bool)windupEmitter)
		{
			windupEmitter.transform.position = calcVector;
			windupEmitter.Play();
		}
		SetAudioStatus(givenStatus: true);
	}

	public override void OnActivated()
	{
		if ((bool)windupEmitter)
		{
			windupEmitter.Stop();
		}
		SetAudioStatus();
		currentFW = Globals.ChaosInst<FireWall>(FireWall.Prefab, base.transform, (Vector3)calcVector);
		currentFW.wavePoolSize = waveCount;
		currentFW.maxWaveCount = waveCount;
		currentFW.spacing = waveSpacing;
		currentFW.destroyDelay = waveDuration;
		currentFW.moveVector = attackVector;
		currentFW.spawnRate = 0.025f;
		currentFW.SetSkillData(hazardSkillCategory, skillID);
		currentFW.spawnWaveThroughStopLayermask = true;
		currentFW.stopLayerMask = 0;
		currentFW.ignoreWaveCollisions = true;
	}

	private void SetAudioStatus(bool givenStatus = false, bool isWarmup = false)
	{
		if (burnAudio != null)
		{
			burnAudio.Stop();
			burnAudio = null;
		}
		if (givenStatus)
		{
			burnAudio = SoundManager.PlayIfNotPlaying("FireWallLoop", burnAudio, base.transform, false, -1f, 0.15f);
		}
	}
}
