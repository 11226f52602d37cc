/*
 * Makes an entity fall into pits. Start picks a child whose name contains "preventfall", or
 * "floorcontact" when the entity disables the prevent-fall collider, and uses that child's
 * collider. Each frame, Update tests whether the centre of that collider lies on the pit layer
 * and, if so, queues the FSM's "Fall" state. When ignoreFall is true, only an entity with
 * hasIgnorePitsItem can be held over the pit, and only for a 2 s stopwatch shown on the cast bar
 * before the fall.
 */
using UnityEngine;

[AddComponentMenu("Chaos/Components/Fall")]
public class Fall : ComponentBase {
	/// <summary>
	/// Compared with the squared velocity, so 400 means a speed of 20. Anything moving that fast is
	/// not made to fall.
	/// </summary>
	public static float minSqrVelocityToNotFall = 400.0f;

	public GameObject floorContact;
	public Collider2D fallCol;
	public bool centerFall;
	public bool disableFallTransition;
	public Vector3 preFallPos;
	
	bool isReady;

	public BoolVarStat ignoreFall;
	bool ignoreFallStarted;
	int ignoreFallStopwatchID;
    float ignoreFallDuration = 2.0f;

    public PlayerHUD playerHUD;
	public bool hasIgnorePitsItem;

    Collider2D[] pointHits = new Collider2D[10];

    bool IsAirborne { get { return entityScript != null && entityScript.airborneStat.CurrentValue; } }

	public override void Start() {
        base.Start();
        bool preventfall = true;
        if(entityScript != null && entityScript.disablePreventFallCollider) {
            preventfall = false;
        }

        GameObject curChild;
        int childCount = this.transform.childCount;
        for(int i = 0; i < childCount; ++i) {
            curChild = transform.GetChild(i).gameObject;
            if(preventfall) {
                if(curChild.name.ToLower().Contains("preventfall")) {
                    floorContact = curChild;
                    break;
                }
            } else {
                if(curChild.name.ToLower().Contains("floorcontact")) {
                    floorContact = curChild;
                    break;
                }
            }
        }

		if(floorContact != null) {
			base.Start();
			fallCol = floorContact.GetComponent<Collider2D>();
		}

		// Needs a floor contact, its collider and an FSM. Without them, the first Update disables
		// the component.
		isReady = !(floorContact == null || fallCol == null || parentFSM == null);
	}

	void Update() {
		if(!isReady) {
			enabled = false;
			return;
		}
        
        // No fall while transitions are off, while airborne, while already falling or dead, or
        // while moving at the speed limit or faster.
        if(disableFallTransition || IsAirborne || parentFSM.currentStateName.Contains("Fall") || parentFSM.currentStateName.Contains("Dead") || rigidbody2D.velocity.sqrMagnitude >= minSqrVelocityToNotFall) {
			return;
		}
        
        if(!CheckOnPit()) {
            // Off the pit, the position is saved as the last safe spot and any running air-walk
            // timer is cancelled.
            preFallPos = transform.position;
			if(ignoreFallStarted) {
				ignoreFallStarted = false;
				if(playerHUD != null && playerHUD.castBar != null) {
					playerHUD.castBar.EndCast();
				}
			}
			return;
		}

        //in the pit
		if(ignoreFall.CurrentValue) {
			if(hasIgnorePitsItem) {
                //handle visual effect & timer that allows get out of pit
                PoolManager.GetPoolItem<AirWalkEmitter>().EmitSingle(1, new Vector3(entityScript.lastTileCol, -entityScript.lastTileRow));
				if(!ignoreFallStarted) {
					ignoreFallStarted = true;
					ignoreFallStopwatchID = ChaosStopwatch.Begin(ignoreFallDuration);
					if(playerHUD != null && playerHUD.castBar != null) {
						playerHUD.castBar.StartCast(ignoreFallStopwatchID, false);
					}
					return;
				}
				else if(!ChaosStopwatch.Check(ignoreFallStopwatchID)) {
					return;
				}
				else {
					ignoreFallStarted = false;
					if(playerHUD != null && playerHUD.castBar != null) {
                        playerHUD.castBar.EndCast();
                    }
				}
			}
			else {
				return;
			}
		}
		
		//broke out, transition to fall
		TransitionToFall();
	}

    public bool CheckOnPit() {
        // Samples only the centre point of the floor-contact bounds, using a preallocated buffer
        // of 10 results.
        return fallCol != null && Physics2D.OverlapPointNonAlloc(fallCol.bounds.center, pointHits, ChaosCollisions.layerPit) > 0;
    }

    public bool CheckForFall() {
        // A check that asks whether a fall should happen, without starting one.
        return isReady && !disableFallTransition && !ignoreFall.CurrentValue && CheckOnPit();
    }

	public void TransitionToFall() {
		if(parentFSM.HasState("Fall")) {
			parentFSM.QueueChangeState("Fall");
		}
	}
}
