/*
 * Runs a one-shot leaping flame strike. Start aims the particle stream from atkVector, plays
 * primary or secondary effects, and opens the collider while a 0.125 s stopwatch runs. Update
 * closes the collider once the stopwatch stops and destroys the object half a second later.
 */
using UnityEngine;
public class FlameLeap : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameLeap.prefab"));

	//settings
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(.125f);
	/// <summary>
	/// Start reads and then overwrites this value, so it must be set before Start runs.
	/// </summary>
	public Vector2 atkVector = Vector2.zero;

	//components
	public Attack attack;
	public CircleCollider2D atkCollider;
	public ParticleSystem flamePartSys;
	public bool isPrimary = false;
	private Vector2 currentPosition;
	private ParticleSystem.VelocityOverLifetimeModule partSysVelocity;

	//current values
	private bool atkCompleted = false;

	private void Start()
	{
		//move the emitter over
		flamePartSys.transform.position -= (Vector3)atkVector * .5f;

		//setup effect
		atkVector *= 7;
		// Example: an atkVector of (1, 0) moves the emitter 0.5 back and gives a particle velocity
		// of (7, 4), a forward stream with upward lift.
		atkVector += Vector2.up * 4;
		partSysVelocity = flamePartSys.velocityOverLifetime;
		partSysVelocity.x = atkVector.x;
		partSysVelocity.y = atkVector.y;
		flamePartSys.Play();

		currentPosition = transform.position;
		if (isPrimary)
		{
			PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit
				(1, currentPosition, ParticleEffectOverrides.StartLifeTimeTwo);
			SoundManager.PlayAudioWithDistance("FireBlast", currentPosition);
		}
		else
		{
			PoolManager.GetPoolItem<FireExplosionEffect>().EmitSingle
				(100, currentPosition);
			SoundManager.PlayWithDistAndSPR("MeteorExplosion", currentPosition);
		}
		CameraController.ShakeCamera(.25f);
		atkCollider.enabled = true;
		atkStopwatch.IsRunning = true;
	}

    private void Update()
    {
		// atkCompleted makes the close-and-destroy step run once.
		if (atkCompleted || atkStopwatch.IsRunning) return;

		atkCompleted = true;
		atkCollider.enabled = false;
		if (gameObject != null)
			Destroy(gameObject, .5f);
    }
}
