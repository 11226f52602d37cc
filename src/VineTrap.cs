/*
 * Runs a vine trap that roots the first entity its attack touches, holding that entity near the
 * vine's position each frame. Start subscribes EntityEventHandler to attack collisions and, if
 * useLifeTime is set, starts a lifetime stopwatch whose expiry calls DestroyVine. DestroyVine is
 * guarded by markedForDestroy, so its animation and sound run once; it plays Dead but does not
 * destroy the object itself.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;


public class VineTrap : MonoBehaviour{
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VineTrap.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	Animator anim;
	Vector3 movePos;
	Entity rootedEntity;
	bool spawnAnimPlayed;
	
	[HideInInspector]public Attack attack;
	[HideInInspector]public bool useLifeTime;
	[HideInInspector]public float lifeTime = 2f;
	int lifeStopwatchID;
	[HideInInspector]public bool markedForDestroy;
   
   void Awake(){
        anim = GetComponent<Animator>();
        attack = GetComponentInChildren<Attack>();
        movePos = Vector3.zero;
        }
   
	void Start(){
		attack.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(EntityEventHandler);
		// useLifeTime and lifeTime must be set before Start to take effect.
		if(useLifeTime){
			lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
			}
		}
	
	int idleStopwatchID = -1;
	void Update () {
		if(useLifeTime == true){
			if(ChaosStopwatch.Check(lifeStopwatchID)){
				useLifeTime = false;
				DestroyVine();
				}
			}
		if(markedForDestroy == false){
			if(anim.AnimPlayed(1.0f )){
				// After the animation first completes, a new random 0.75 to 1.5 s idle stopwatch
				// starts each time the previous one expires.
				if(spawnAnimPlayed == false || ChaosStopwatch.Check(idleStopwatchID)){
					spawnAnimPlayed = true;
					idleStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(.75f, 1.5f));
					}
				}
			}
		if(rootedEntity != null){MoveRootedEntity();}
		}
	
	void EntityEventHandler(Entity otherEntity){
		if(otherEntity != null && markedForDestroy == false){
			// Disables the attack component on the first contact with any entity, whether or not
			// it is grabbed.
			attack.enabled = false;
			// Entities without health, or whose health ignores grabs, end the vine instead of
			// being rooted.
			if(otherEntity.health == null || otherEntity.health.ignoreGrab == true){
				DestroyVine();
				}
			else{
				anim.Play("Grab");
				rootedEntity = otherEntity;
				movePos = transform.position;
				SoundManager.PlayAudioWithDistance("VineWhip", transform.position, null, 24f);
				}
			}
		}
		
    void MoveRootedEntity(){
    	// A movePos equal to Vector3.zero means no grab position was recorded; the entity is moved
    	// back only after drifting more than .15 units.
    	if(rootedEntity != null && movePos != Vector3.zero && Vector3.Distance(rootedEntity.transform.position, movePos) > .15f){
    		rootedEntity.rigidbody2D.MovePosition(movePos);
   	    	}
    	}
	
	public void EmitSpawnEffect(){
		if(markedForDestroy == false){
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Default, 2, transform.position, RockDebrisEmitter.SmallCircleExplosionOverride, null, 0f, -2f);
			}
		}
	
	public void DestroyVine(){
		if(markedForDestroy == true){ return; }
		markedForDestroy = true;
		if(anim != null){
			anim.Play("Dead");
			}
		SoundManager.PlayAudioWithDistance("VineWaveEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
	}
