/*
 * Drives a pooled vine that reaches toward a target, pulls it back toward the followed transform
 * with attacks, and then returns itself to the pool. Initialize activates and aims the vine and
 * picks the full or small version depending on whether a live target exists. Update keeps it
 * aimed, calls Retract when the spawn animation finishes, and when the pull animation finishes
 * either resets it for reuse or destroys it. Each attack is a pooled AttackGeneric at the target
 * position, and skillLevel rises between attacks.
 */
using UnityEngine;
using System;  
using Chaos.AnimatorExtensions;

public class VinePull : MonoBehaviour {
	public static GameObject Prefab{
		get{
			if(_prefab == null){
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VinePull.prefab");
			}
			return _prefab;
		}
	}

	private static GameObject _prefab;

	public Animator anim;
	public FollowTransform followTrans;
	[HideInInspector]public Transform targetTrans;
	[HideInInspector]public Vector3 targetPos;
	
	bool initialized;
	bool pullAnimStarted;
	bool destroyQueued;
	bool lostTarget = false;
	bool isSmallVer = false;
	bool isEmpowered = false;
	
	public bool stopRotateOnPull = false;
	
	AttackGeneric curGenAtk;
	string skillCat;
	string skillID;
	int skillLevel;
	Vector2 pullKnockbackOffset;
	
	bool resetAfterAtk = true;
	bool useScaledKnockback = true;
	
	[HideInInspector]public float maxDist = 4.25f;
 
    /// <summary>
    /// Aims 4 units back along the movement vector plus a random offset of up to 4 units: origin
    /// (0, 0) and moveVec (1, 0) give a point within 4 of (-4, 0).
    /// </summary>
    public static Vector2 GetRandVineTargetPos(Vector2 originPos, Vector2 moveVec){
        return originPos - moveVec * 4f + UnityEngine.Random.insideUnitCircle * 4f;
        }
	
	void Start () {
		if(initialized == false){
			gameObject.SetActive(false);
			}
	 	}
	
	/// <summary>
	/// Returns per-use state to defaults and deactivates the object so Initialize can reuse it.
	/// localScale is not restored, so the random flip in Initialize toggles whatever scale it
	/// finds.
	/// </summary>
	void Reset(){
		initialized = false;
		pullAnimStarted = false;
		destroyQueued = false;
		lostTarget = false;
		isSmallVer = false;
		isEmpowered = false;
		
		resetAfterAtk = true;
		skillLevel = 0;
		pullKnockbackOffset = Vector2.zero;
        
        followTrans.followTransform = null;
        followTrans.followOffset = Vector3.zero;
        targetTrans = null;
	    
        transform.localEulerAngles = Vector3.zero;
        anim.Play("Idle");
        gameObject.SetActive(false);
        }
	
	public void Initialize(Transform givenFollowTrans, Transform givenTargetTrans, Vector3 givenTargetPos, Vector2 followOffset, Vector2 pullKBOffset, string givenSkillCat, string givenSkillID, int givenSkillLevel, bool givenEmpowered){
	    gameObject.SetActive(true);
		
        followTrans.followTransform = givenFollowTrans;
        followTrans.followOffset = followOffset;
		targetPos = givenTargetPos;
		// A null target keeps the current targetTrans, which after Reset is null, so
		// RotateTowardTarget then marks the target lost.
		if(givenTargetTrans != null){
			targetTrans = givenTargetTrans;
	    	}
        RotateTowardTarget();
        if(UnityEngine.Random.value > .5){
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }

        isEmpowered = givenEmpowered;
        skillCat = givenSkillCat;
        skillID = givenSkillID;
        skillLevel = givenSkillLevel;
        pullKnockbackOffset = pullKBOffset;
        
		// lostTarget reflects the RotateTowardTarget call above; the small version never creates
		// attacks, because lostTarget stays true until Reset.
		if(lostTarget == false){
			anim.Play("Spawn");
			CreateAttack();
			}
		else{
			anim.Play("SpawnSmall");
			isSmallVer = true;
			}
		// Later attacks use higher levels than the first: with given level 1, spawn hits at 1 and
		// retract at 2, or when empowered retract at 3 and a final hit at 4.
		skillLevel++;
	    initialized = true;
		}
	
	void RotateTowardTarget(){
		if(pullAnimStarted == true && stopRotateOnPull == true){ return; }
		
		if(targetTrans == null || followTrans == null || followTrans.followTransform == null || transform == null){
			lostTarget = true;
			}
		if(lostTarget == false){
	        targetPos = targetTrans.position;
	        }
        if(followTrans != null && followTrans.followTransform != null){
		    transform.localEulerAngles = Globals.GetRotationVector(targetPos - followTrans.followTransform.position);
		    }
		}
	
	void CreateAttack(){
		curGenAtk = PoolManager.GetPoolItem<AttackGeneric>();
		curGenAtk.attack.SetAttackInfo(skillCat, skillID, skillLevel);
		// Knockback points from the target toward the followed transform; at 2 units apart the
		// multiplier is 15.
		curGenAtk.attack.knockbackOverwriteVector = (Vector2)followTrans.followTransform.position - (Vector2)targetTrans.position;
		if(useScaledKnockback == true){
            curGenAtk.attack.atkInfo.knockbackMultiplier = Vector2.Distance(followTrans.followTransform.position, targetTrans.position) * 7.5f;
            }
        curGenAtk.CircleAttack(targetTrans.position, 0.01f);
		}
	
	void Retract(){
		if(lostTarget == false){
			if(isSmallVer == false && isEmpowered == true){
				skillLevel++;
				}
			CreateAttack();
			}
		if(isSmallVer == true){
			anim.Play("RetractSmall");
			}
		else{
			anim.Play("Retract");
			}
		pullAnimStarted = true;
		}
	
	void Update () {
		if(initialized == false || destroyQueued == true){ return; }
		RotateTowardTarget();
		if(pullAnimStarted == false){
			if(anim.AnimPlayed(1f) == true){
				Retract();
				}
			}
		else{
			if(anim.AnimPlayed(1f) == true){
				if(lostTarget == false && isSmallVer == false && isEmpowered == true){
					skillLevel++;
					CreateAttack();
					}
				// resetAfterAtk true sends the vine back to the pool through Reset, while false
				// destroys it after one second.
				if(resetAfterAtk == false){
    				destroyQueued = true;
    				Destroy(gameObject, 1f);
    				}
    			else{
    			    Reset();
    			    }
				}
			}
		}
	}
