/*
 * Runs a ground-slam area attack that opens its collider for a fixed number of pulses at a steady
 * interval and draws a ring of floor rifts on each pulse. Start sizes the circle collider, starts
 * the stopwatch and precomputes six rift points. FixedUpdate turns each Ready tick into effects
 * plus an open collider, closes the collider while Running, and schedules destruction once the
 * stopwatch is Done.
 */
using UnityEngine;


public class UnstableGround : MonoBehaviour{
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/UnstableGround.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	public Attack attack;
	public CircleCollider2D attackCol;
	
	public ParticleSystem dustPartSys;

	public float attackRadius = 3f;
	public int hitCount = 5;
	public float hitInterval = .25f;
	public bool hitImmediate = true;
	
	int hitStopwatchID;
	bool hitCompleted;
	
	Vector2[] riftArray = new Vector2[6];
	SectionedTrailEmitter stEmitter;
	
	bool priCheck;
    bool secCheck;
    Vector2 priVec;
    Vector2 secVec;
    
	// Use this for initialization
	void Start () {
        attackCol.radius = attackRadius;
        // With hitImmediate off, one extra tick is added and the first Ready tick only makes
        // effects, so the collider still opens hitCount times: hitCount 5 gives 6 ticks, 5 of them
        // hitting.
        if(!hitImmediate){
            hitCount += 1;
            }
		hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, hitCount);
		// Rift points are fixed here from the spawn position, passing 12 and the odd values 1, 3
		// ... 11, scaled by attackRadius + .5 (3.5 with the default radius).
		for(int i = 0; i < 6; i++){
			riftArray[i] = (Vector2)transform.position + Globals.GetCirclePositionVector(12, i * 2 + 1) * (attackRadius + .5f);
			}
		}
	
	void FixedUpdate () {
        if(hitCompleted == true){ return; }
		switch(ChaosStopwatch.CheckInterval(hitStopwatchID)){
			case StopwatchState.Running:
				// Closing the collider on Running ticks leaves it open only from a Ready tick
				// until the stopwatch runs again.
				attackCol.enabled = false;
				break;
 			case StopwatchState.Ready:
				CreateEffects(transform.position);
					if(hitImmediate == true){
						attackCol.enabled = true;
						}
					else{
					    hitImmediate = true;
						}
				break;
			case StopwatchState.Done:
				hitCompleted = true;
				attackCol.enabled = false;
				if(gameObject != null){
					Destroy(gameObject, .25f);
					}
				break;
			}
		}
	
	void CreateEffects(Vector2 givenPosition){
	    dustPartSys.Emit(Random.Range(10, 15));
		PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, givenPosition);
        SoundManager.PlayAudioWithDistance("GroundSlam", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
       
		// One pooled emitter draws all six segments of this pulse.
		stEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift");
		for(int i = 0; i < 6; i++){
			priVec = riftArray[i];
    		// The modulo wraps the last point back to the first, so segment 5 to 0 closes the
    		// ring.
    		secVec = riftArray[(i + 1) % 6];
    		
    		// A point counts as usable when IsCircleClear returns true there; a segment with one
    		// usable end is cut short where the linecast stops it.
    		priCheck = Globals.IsCircleClear(priVec, .25f, ChaosCollisions.layerAll);
            secCheck = Globals.IsCircleClear(secVec, .25f, ChaosCollisions.layerAll);
            
            if(priCheck == true){
                if(secCheck == true){
    			    stEmitter.Emit(riftArray[i], riftArray[(i + 1) % 6]);
    			    }
    			else{
    			    stEmitter.Emit(priVec, Globals.GetLinecastVector(priVec, secVec, ChaosCollisions.layerAll));
    			    }
    			}
    		else if(secCheck == true){
    		    stEmitter.Emit(secVec, Globals.GetLinecastVector(secVec, priVec, ChaosCollisions.layerAll));
    		    }
            else{ continue; }
			}
		}
	}
