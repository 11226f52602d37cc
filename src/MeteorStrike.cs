/*
 * Drives a meteor area attack: Initialize places and shows the effect, optionally with a casting
 * circle sized to the hit area, DropMeteor and Explode move it on, and Reset hides it again.
 * Explode opens a short hit window by enabling the circle collider and starting a 0.125 s
 * stopwatch, and FixedUpdate closes that window once the stopwatch stops. The casting circle is
 * kept in currentCC and released by whichever of Explode or Reset runs first.
 */
using UnityEngine;
public class MeteorStrike : MonoBehaviour
{
	static GameObject prefab;
	public static GameObject Prefab { get { return (prefab != null) ? prefab : (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MeteorStrike.prefab")); } }
	ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);
	public Animator anim;
	public SpriteRenderer sprite;
	public Attack attack;
	public CircleCollider2D attackCol;
	bool atkCompleted = false;
	bool initDisable = true; // Awake disables the object on its first call
	AudioSource currentAudio;
	CastingCircle currentCC;
	[HideInInspector] public string forceAnimDirection = string.Empty;
	[HideInInspector] public float shakeIntensity = 1f;
	void Awake ()
	{
		if(initDisable)
		{
			initDisable = false;
			// Reset also deactivates the object, so a newly created meteor stays hidden until
			// Initialize turns it on.
			Reset();
		}
	}
	public void FixedUpdate ()
	{
		if(!atkCompleted && !atkStopwatch.IsRunning)
		{
			atkCompleted = true;
			attackCol.enabled = false;
		}
	}
	public void Reset ()
	{
		anim.Play("Disabled", -1, 0);
		if(currentCC != null)
		{
			currentCC.Reset(false);
			currentCC = null;
		}
		gameObject.SetActive(false);
	}
	public MeteorStrike Initialize (Vector3 givenPosition, bool useCast = true, bool useEnemyColor = false)
	{
		transform.position = givenPosition;
		atkCompleted = false;
		attackCol.enabled = false;
		anim.speed = 1f;
		sprite.sortingLayerName = "OverlayDoodad";
		forceAnimDirection = string.Empty;
		shakeIntensity = 1f;
		currentCC = null;
		// The circle radius is the collider radius in world units; for example, localScale.x 2 and
		// radius 1.5 give a circle of 3.
		if(useCast) currentCC = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, transform.localScale.x * attackCol.radius, 0f, (useEnemyColor ? CastingCircle.enemyColor : CastingCircle.defaultColor));
		gameObject.SetActive(true);
		anim.Play("Spawn", -1, 0);
		return this;
	}
	public void PlayMeteorAudio ()
	{
		currentAudio = SoundManager.PlayAudioWithDistance("MeteorLoop", null, transform, 24f, -1f, 1f, true);
	}
	public void DropMeteor ()
	{
		anim.speed = 1f;
		// An empty forceAnimDirection falls back to the Drop clip, and Initialize clears it so an
		// override does not carry into the next use.
		anim.Play((forceAnimDirection != string.Empty ? forceAnimDirection : "Drop"), -1, 0);
	}
	public void Explode ()
	{
		atkStopwatch.IsRunning = true;
		atkCompleted = false;
		attackCol.enabled = true;
		sprite.sortingLayerName = "Actor";
		PoolManager.GetPoolItem<FireExplosionEffect>().EmitSingle(100, transform.position);
		if(currentAudio != null && currentAudio.isPlaying)
		{
			currentAudio.Stop();
		}
		SoundManager.PlayWithDistAndSPR("MeteorExplosion", transform.position);
		// A shakeIntensity of zero or less turns off the camera shake for this impact.
		if(shakeIntensity > 0f)
		{
			CameraController.ShakeCamera(shakeIntensity);
		}
		if(currentCC != null)
		{
			currentCC.Reset(false);
			currentCC = null;
		}
	}
}
