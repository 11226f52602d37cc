/*
 * Drives a whip attack that records where it last struck a target and, after a short delay,
 * switches to its pull stage and reports that position. Start subscribes OnTargetHit to the
 * attack's collisions, and SpawnComplete, called from outside, starts a 0.125 s delay. FixedUpdate
 * then runs the pull stage once, raising the attack level, playing Pull and invoking
 * attackEndEventHandlers.
 */
using UnityEngine;

public class VineJumpWhip : MonoBehaviour {
	public delegate void AttackEndEventHandler(Vector2 givenPosition);

	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VineJumpWhip.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	public Animator anim;
	public Attack attack;
	public AttackEndEventHandler attackEndEventHandlers;
	
	int delayStopwatchID = -1;
	bool spawnCompleted;
	
	bool atkCompleted;
	Vector2 lastPosition = Vector2.zero;
	bool destroyQueued;

	// Use this for initialization
	void Start () {
    	// Removing before adding keeps OnTargetHit subscribed at most once, because delegates with
    	// the same target and method compare equal.
    	attack.entityCollisionEventHandlers -= new Attack.EntityCollisionEventHandler(OnTargetHit);
    	attack.entityCollisionEventHandlers += new Attack.EntityCollisionEventHandler(OnTargetHit);
		SoundManager.PlayWithDistAndSPR("VineSwing", transform.position, 1f);
		}
	
	void FixedUpdate () {
		if(atkCompleted == true || destroyQueued == true){ return; }
		if(spawnCompleted == true && ChaosStopwatch.Check(delayStopwatchID)){
			atkCompleted = true;
			attack.entityCollisionEventHandlers -= new Attack.EntityCollisionEventHandler(OnTargetHit);
			attack.ChangeAttackInfoLevel(2);
			anim.Play("Pull");
			SoundManager.PlayWithDistAndSPR("WhipSwing", transform.position, 1f);
			if(attackEndEventHandlers != null){
				// Passes Vector2.zero when no qualifying entity was hit.
				attackEndEventHandlers(lastPosition);
				}
			}
		}
	
	public void SpawnComplete(){
		spawnCompleted = true;
		delayStopwatchID = ChaosStopwatch.Begin(0.125f);
		}
	
	public void EndAttack(){
		if(destroyQueued == true){ return; }
		destroyQueued = true;
		if(gameObject != null){
			Destroy(gameObject);
			}
		}
    
    void OnDestroy(){
        if(attack != null){
        	attack.entityCollisionEventHandlers -= new Attack.EntityCollisionEventHandler(OnTargetHit);
            }
        }
    
    void OnTargetHit(Entity givenEnt){
    	// Destructible entities are ignored, and each later hit overwrites the stored position.
    	if(givenEnt == null || givenEnt is Destructible || givenEnt.transform == null){ return; }
    	lastPosition = givenEnt.transform.position;
    	}
	}
