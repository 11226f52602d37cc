/*
 * Runs a timed multi-hit area attack that switches its hit collider on a repeating stopwatch and
 * then tears itself down with effects. Awake caches the child light and the AttackBox collider,
 * and Start begins the stopwatch and starts the wind and dust effects. FixedUpdate maps each
 * stopwatch state onto the collider: on while Running, off with a sound on each Ready tick. When
 * the stopwatch reports Done, the teardown runs once, guarded by attackCompleted.
 */
using UnityEngine;



public class TumbleFist : MonoBehaviour{
	/// <summary>
	/// Loads the prefab from the bundle on first access and caches it in a static field shared by
	/// every instance.
	/// </summary>
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TumbleFist.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	[HideInInspector]public Light light;
	[HideInInspector]public Attack attack;
	
	Collider2D attackCollider;
	
	/// <summary>
	/// Points one unit straight down, and z becomes 0 when the Vector2 converts to a Vector3, so a
	/// fist at (2, 3, 0) puts its dust at (2, 2, 0).
	/// </summary>
	static Vector3 runOffsetVector = new Vector2(0f, -1f);
	
	[HideInInspector]public int hitCount = 5;
	[HideInInspector]public float hitInterval = .1f;
	
	int hitStopwatchID = -1;
	[HideInInspector]public bool attackCompleted;
	
	ParticleEffect windBallEffect;
   
   void Awake(){
        light = transform.Find("Light").GetComponent<Light>();
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCollider = attack.GetComponent<Collider2D>();
        }
	
	void Start(){
		hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
		attackCompleted = false;
		windBallEffect = PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect");
		windBallEffect.Emit(3, transform.position);
		windBallEffect.Play(60f, transform.position, null, default(float?), transform);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, .25f, -1f, -1f, transform.position + runOffsetVector);
		}
	
	void FixedUpdate(){
		// Stops further work once the Done branch has run, so the teardown effects and Destroy are
		// not repeated.
		if(attackCompleted == true){ return; }
		switch(ChaosStopwatch.CheckInterval(hitStopwatchID)){
			case StopwatchState.Running:
				attackCollider.enabled = true;
			break;
			case StopwatchState.Ready:
				attackCollider.enabled = false;
				SoundManager.PlayAudio("WindCircle");
				break;
			case StopwatchState.Done:
                {
				    attackCompleted = true;
				    attackCollider.enabled = false;
				    light.enabled = false;
    			
				    CameraController.ShakeCamera(.25f);
				    if(windBallEffect != null){
				        windBallEffect.Stop();
				        }
				    Vector3 currentPos = transform.position;
				    PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5, currentPos);
				    PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, currentPos, null, new Vector3(0, 0, 33));
				    PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, currentPos, null, new Vector3(0, 0, -33));

				    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, .25f, -1f, -1f, currentPos + runOffsetVector);
				    Destroy(gameObject, .5f);
				    break;
                }
		}
	}
	
	public void StopAttack(){
		ChaosStopwatch.Stop(hitStopwatchID);
		}
	}
