/*
 * Runs a delayed explosion as four steps in Update on one reused stopwatch ID: form (collider on,
 * fire, sound, shake), fuse (collider off, fuse timer), blast (collider on at
 * explosionAttackLevel, explosions, a short attack timer) and removal. Each step runs once, on an
 * Update where Check reports true, and the bool flags record which step comes next. A casting
 * circle shown during the delay is reset at the blast, or on destroy.
 */
using UnityEngine;


public class VacuumExplosion : MonoBehaviour{
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VacuumExplosion.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	ParticleSystem fireEmitter;
	[HideInInspector]public Attack attack;
	CircleCollider2D attackCircleCol;
	
	[HideInInspector]public float delayDuration = 1f;
	[HideInInspector]public float fuseDuration = 1f;
	[HideInInspector]public float attackDuration = .125f;
	[HideInInspector]public int explosionAttackLevel = 2;
	
	bool delayComplete;
	bool fuseActive;
	bool attackActive;
	int tempStopwatchID;
	
	CastingCircle castingCircle;
	
	void Awake(){
		fireEmitter = transform.Find("FireEmitter").GetComponent<ParticleSystem>();
		attack = transform.Find("Attack").GetComponent<Attack>();
        }
	
	void Start(){
		if(delayDuration > 0){
			tempStopwatchID = ChaosStopwatch.Begin(delayDuration);
			castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0f, 2.5f, 0f, CastingCircle.enemyColor, delayDuration);
			}
		// attack.collider must be a CircleCollider2D, or this cast throws.
		attackCircleCol = (CircleCollider2D)attack.collider;
		}
	
	void Update () {
		if(ChaosStopwatch.Check(tempStopwatchID) == false){ return; }
		if(delayComplete == false){
			delayComplete = true;
			attackCircleCol.enabled = true;
			fireEmitter.Play();
			SoundManager.PlayAudioWithDistance("VacuumExplosionForm", transform.position);
			CameraController.ShakeCamera(.75f);
			}
		else if(fuseActive == false){
			fuseActive = true;
			attackCircleCol.enabled = false;
			tempStopwatchID = ChaosStopwatch.Begin(fuseDuration);
			}
		else if(attackActive == false){
			attackActive = true;
			attackCircleCol.enabled = true;
			tempStopwatchID = ChaosStopwatch.Begin(attackDuration);
			if(castingCircle != null){
					castingCircle.Reset(false);
					}			
			fireEmitter.Stop();
			attack.ChangeAttackInfoLevel(explosionAttackLevel);
			FireExplosion.SpawnExplosion(transform.position, 1f, 1f, 50, 50);
		    FireExplosion.SpawnExplosion(transform.position, 2.5f, 1.5f, 50, 75);
		    SoundManager.PlayAudioWithDistance("MeteorExplosion", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			}
		else{
			attackCircleCol.enabled = false;
			Destroy(gameObject);
			}
		}
	
	/// <summary>
	/// Resets the casting circle if the object is destroyed before the blast step.
	/// </summary>
	void OnDestroy(){
    	if(castingCircle != null){
			castingCircle.Reset(false);
			}
		}
	}
