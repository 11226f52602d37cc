/*
 * Adds a water-themed landing to the thrown item. In flight it can mark the target with a casting
 * circle and trails water drops from the sprite. On landing it plays the burst effects, starts a
 * hit stopwatch and clears the circle. Awake caches the child sprite and Attack, Start links the
 * drop emitter to the sprite, and InitThrow and OnLanding hook the visuals into the base throw.
 */
using UnityEngine;

public class WaterBomb : ThrownItem 
{
	// Prefab reference
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/WaterBomb.prefab"));
		}
	}
	
	[HideInInspector]
	public bool useCastCircle = true;
	
	[HideInInspector]
	public Attack attack;
	private Collider2D attackCollider;
	[HideInInspector]
	public Movement movement;
	
	[HideInInspector]
	public int hitCount = 5;
	[HideInInspector]
	public float hitDelay = 0.05f;
	[HideInInspector]
	public float blastScale = 1f;
	
	private CastingCircle castingCircle;
	private int hitStopwatchID = 0;
	
	public WaterDropEmitter waterDropEmitter;
	
	private static ParticleSystemOverride pSysOverride;
	
	public override void Awake() 
	{
		base.Awake();
		spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
		spriteTrans = spriteRenderer.transform;
		attack = transform.Find("Attack").GetComponent<Attack>();
		movement = GetComponent<Movement>();
		
		// The override is static, so it is built once and shared by every bomb, and any change to
		// it affects all of them.
		if (pSysOverride == null)
		{
			pSysOverride = new ParticleSystemOverride()
			{
				startSpeed = 20f,
				startLifetime = 0.65f,
				radius = 3.5f
			};
		}
	}
	
	public override void Start() 
	{
		waterDropEmitter.followTransform = spriteTrans;
		
		base.Start();
		attackCollider = attack.collider;
		
		// A splash plays at the launch point only when the bomb has flight time.
		if (baseFlightTime > 0f)
			PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
	}
	
	public override void InitThrow()
	{
		base.InitThrow();
		
		if (useCastCircle)
			castingCircle = CastingCirclePool.Spawn("Draw", targetPosition, true, 
			gameObject, false, true,
			baseFlightTime, 3.5f, 3.5f, CastingCircle.enemyColor, baseFlightTime);
		
		waterDropEmitter.Play(25f, null, null, 4f);
	}
	
	public override void OnLanding() 
	{
		base.OnLanding();
		
		anim.Play("Burst");
		
		waterDropEmitter.Stop();
		
		// The stopwatch gets hitDelay twice and hitCount, which are 0.05, 0.05 and 5 by default.
		hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, hitCount);
		
		PoolManager.GetPoolItem<AnimEffect>("WaterBombExplosion").Play(transform.position, givenScale: blastScale);
		PoolManager.GetPoolItem<WaterDropEmitter>().Emit(60, transform.position + Vector3.up * 2f, pSysOverride);

		SoundManager.PlayWithDistAndSPR("DelugeBomb", transform.position);
		
		if (castingCircle != null)
		{
			// The circle is reset and the reference dropped, so a later landing can't reset it a
			// second time.
			castingCircle.Reset();
			castingCircle = null;
		}
		
		CameraController.ShakeCamera(0.8f);
	}
}
