using UnityEngine;
using System.Collections;

/// <summary>
/// Projectile Hazard
/// </summary>
public class ProjectileHazard : MonoBehaviour {
	public enum FireType{
		Disable,
		OnTime,
		OnTrigger
	}
	
	public FireType fireType = FireType.Disable;

	/// <summary>
	/// The prefab path
	/// </summary>
	public string prefabPath = "Assets/Prefabs/Projectiles/ArrowHazard.prefab";
	
	/// <summary>
	/// Holder for all projectiles fired by hazards
	/// </summary>
	public static Transform projectileHazardContainer;
    
	/// <summary>
	/// The projectile prefab.
	/// </summary>	
    private GameObject projectilePrefab;
	
	/// <summary>
	/// The projectile skill ID
	/// </summary>
	public string projectileSkillID;

	/// <summary>
	/// The projectile skill category
	/// </summary>
	public string projectileSkillCategory = "EnemyScaled";
	
	/// <summary>
	/// The attack charge up time. 
	/// </summary>
	public float attackChargeUpTime = 0.25f;
	
	/// <summary>
	/// The attack cooldown. 
	/// </summary>
	public float attackCooldown = 0.5f;
	
    /// <summary>
    /// Stopwatch that yields a new attack every x seconds
    /// </summary>
	private int attackStopwatchID = -1;
	
	/// <summary>
	/// The charge up stopwatch ID
	/// </summary>
	private int chargeUpStopwatchID;
	
	/// <summary>
	/// The init attack cooldown.
	/// </summary>
	public float initAttackCooldown;

    /// <summary>
    /// Attack Flag
    /// </summary>
    private bool attackReady = true;
	
	/// <summary>
	/// The spread modifier.
	/// </summary>
	public float spreadModifier;
	
	/// <summary>
	/// The spread vector.
	/// </summary>
	private Vector3 spreadVector;

	/// <summary>
	/// The shot count
	/// </summary>
	public int shotCount = 1;

	/// <summary>
	/// The delay between volleys of attacks
	/// </summary>
	public float shotDelay = 0.1f;
    
	/// <summary>
	/// Stopwatch that yields a new shot every x seconds
	/// </summary>
	private int shotDelayStopwatchID = -1;
	
	/// <summary>
	/// The target trans name.
	/// </summary>
	private string targetTransName = "AllyHurtBox";
	
	/// <summary>
	/// The target position trans.
	/// </summary>
	private Transform targetPosTrans;
	
	/// <summary>
	/// The flag for targeting the hurt box instead of the floor contact.
	/// </summary>
	public bool targetHurtBox = true;

	/// <summary>
	/// The target trigger collider flag. 
	/// mainly used for proximity projectile hazards
	/// </summary>
	public bool targetTriggerCollider = false;

	/// <summary>
	/// The flag for whether each shot re-aims at the trigger collider or keeps the direction taken after charge up
	/// </summary>
	public bool lockOnToTriggerCollider = false;

	/// <summary>
	/// The original target trans position.
	/// </summary>
	private Vector3 originalTargetTransPos;
	
	/// <summary>
	/// The target position.
	/// </summary>
	private Vector3 targetPosition;

	/// <summary>
	/// The flag for always showing the target line
	/// </summary>
	public bool alwaysShowTargetLine = false;

	/// <summary>
	/// The flag for showing the target line on shot charge up
	/// </summary>
	public bool showTargetLineOnChargeUp = false;
	
	/// <summary>
	/// The target line renderer.
	/// </summary>
	private LineRenderer targetLine;
	
	/// <summary>
	/// The target line width.
	/// </summary>
	public float targetLineWidth = 1.0f;
	
	/// <summary>
	/// The shoot audio ID.
	/// </summary>
	public string shootAudioID = string.Empty;
	
	/// <summary>
	/// The triggered audio ID (played on trigger)
	/// </summary>
	public string triggeredAudioID = string.Empty;
	
	/// <summary>
	/// The Base sprite - should only mean for floor and wall hazards
	/// </summary>
	private SpriteRenderer baseSprite;
	
	/// <summary>
	///  The down base sprite
	/// </summary>
	private SpriteRenderer downSprite;

	/// <summary>
	/// The right/left base sprite
	/// </summary>
	private SpriteRenderer rightSprite;
	
	/// <summary>
	/// Called on load
	/// </summary>
	private void Awake(){
		// Expects children named TargetPosition and TargetLine; Find returns null without them.
		targetPosTrans = transform.Find("TargetPosition");
		targetLine = transform.Find("TargetLine").GetComponent<LineRenderer>();
		
		// Start the attack cooldown stopwatch
		attackStopwatchID = ChaosStopwatch.Begin(initAttackCooldown);

		baseSprite = transform.Find("BaseSprite").GetComponent<SpriteRenderer>();
		downSprite = transform.Find("DownBaseSprite").GetComponent<SpriteRenderer>();
		rightSprite = transform.Find("RightBaseSprite").GetComponent<SpriteRenderer>();	
	}
	
	/// <summary>
	/// Called on start
	/// </summary>
	private void Start () {
        if (projectileHazardContainer == null) {
            projectileHazardContainer = new GameObject().transform;
            projectileHazardContainer.gameObject.name = "FiredProjectilesContainer";
        }
        
		// Keeps the width at least 0.0625 so a zero or negative setting still draws a visible
		// line.
		float width = Mathf.Clamp(targetLineWidth, 0.0625f, 9999.0f);
		targetLine.SetWidth(width, width);
		targetLine.sortingLayerName = "TargetLineAir";
		targetLine.enabled = alwaysShowTargetLine;
		
		projectilePrefab = ChaosBundle.Get(prefabPath);
		// This is the aim point at start; shots aim at the target transform at fire time, not at
		// this saved value.
		originalTargetTransPos = targetPosTrans.position;
		
		if (!targetHurtBox){
			// With targetHurtBox off, only floor-contact colliders set off OnTrigger hazards.
			targetTransName = "AllyFloorContact";
		}

		baseSprite.enabled = false;

		//Basic Base Sprite
		Vector3 myTargetPosition = (targetPosTrans.position - transform.position).normalized;
		// Picks the base sprite from the direction the hazard aims; Up turns on none of them.
		FacingDirection dir = Globals.GetPrimaryDirection(myTargetPosition, false, false);

		switch(dir){
			case FacingDirection.Down:
				downSprite.enabled = true;
				break;
			case FacingDirection.Right:
				rightSprite.enabled = true;
				break;

			case FacingDirection.Left:
				rightSprite.enabled = true;
				// Left reuses the right sprite mirrored by negating x scale.
				rightSprite.transform.localScale = new Vector3(-rightSprite.transform.localScale.x, rightSprite.transform.localScale.y, rightSprite.transform.localScale.z);
				break;
		}


	}
	
	/// <summary>
	/// Update every frame
	/// </summary>
	private void Update () {

        // Disabled hazards neither draw their line nor fire.
        if (fireType == FireType.Disable) {
            return;
        }

        // Update target line
        if (!targetLine.enabled) {
            targetLine.enabled = alwaysShowTargetLine;
        }

        if (targetLine.enabled) {
			// Position 1 is set as an offset from the line's own origin.
			targetLine.SetPosition(1, targetPosTrans.position - targetLine.transform.position);
		}
			
		// The first shot waits initAttackCooldown from Awake; later shots wait attackCooldown.
		if (fireType == FireType.OnTime && attackReady && ChaosStopwatch.Check(attackStopwatchID)){
			StartCoroutine(ShootProj(targetPosTrans));
		}
	}
	
    /// <summary>
    /// Processes a collider within this object
    /// </summary>
	private void OnTriggerStay2D(Collider2D col) {
		
		if (fireType == FireType.OnTrigger && attackReady && ChaosStopwatch.Check(attackStopwatchID)){
			if (col.gameObject.name == targetTransName){
                // Proximity hazards can aim at whichever collider entered instead of the fixed
                // target point.
                StartCoroutine(ShootProj(targetTriggerCollider ? col.transform : targetPosTrans));
            
				if (triggeredAudioID != string.Empty){
					SoundManager.PlayAudioWithDistance (triggeredAudioID, transform.position);
				}
			}
		}
	}

	/// <summary>
	/// Shoots the projectile.
	/// </summary>
	/// <param name="trans">Trans.</param>
	public void ShootProjectile(Transform trans = null)
	{
		// With no transform given, the shot aims at the default target point.
		StartCoroutine(ShootProj(trans ?? targetPosTrans));
	}

	/// <summary>
	/// Shoots the projectile
	/// </summary>
	private IEnumerator ShootProj(Transform targetTrans) {
		// If the target trans is null or is not attackable, return early.
        if (targetTrans == null || !attackReady) {
            // attackReady is cleared below for the whole volley, so a second call during a volley
            // returns here.
            yield break;
        }

        // Set mode to not attackable
        attackReady = false;
		
		// Start charge up stopwatch
		chargeUpStopwatchID = ChaosStopwatch.Begin(attackChargeUpTime);
		
		// Show the target line while charging up
        while (!ChaosStopwatch.Check(chargeUpStopwatchID)) {
            if (targetTrans == null) {
                yield break;
            }
			if (showTargetLineOnChargeUp) {
				targetLine.enabled = true;
			}
			yield return null;
		}

        // The target can be destroyed during charge-up.
        if (targetTrans == null) {
            yield break;
        }
		
		targetLine.enabled = alwaysShowTargetLine;
		// The direction is fixed here, so a moving target is not tracked unless it is a trigger
		// collider and lockOnToTriggerCollider is set.
		targetPosition = (targetTrans.position - transform.position).normalized;
		
		// Start shot interval stop watch
		shotDelayStopwatchID = ChaosStopwatch.Begin(0f, true, shotDelay, shotCount);

        while (!attackReady) {
            if (targetTrans == null) {
                yield break;
            }

            switch (ChaosStopwatch.CheckInterval(shotDelayStopwatchID)) {
                case StopwatchState.Ready:
					if (targetTriggerCollider && lockOnToTriggerCollider)
					{
						targetPosition = (targetTrans.position - transform.position).normalized;
					}			

                    InstantiateProjectile(targetPosition);
                    break;
                case StopwatchState.Running:
                    break;
                case StopwatchState.Done:
                    // The cooldown only starts once the volley is done, so the time between
                    // volleys is charge-up plus shots plus attackCooldown.
                    attackStopwatchID = ChaosStopwatch.Begin(attackCooldown);
                    attackReady = true;
                    yield break;
                default:
                    // An unknown state ends the coroutine with attackReady still false, which
                    // stops this hazard from ever firing again.
                    yield break;
            }

            yield return null;
        }
	}

	/// <summary>
	/// Creates a projectile from a skill and set of collider properties
	/// </summary>
	private void InstantiateProjectile(Vector3 attackVector) {
		Projectile givenProjectile = Instantiate(projectilePrefab, transform.position, Quaternion.identity).GetComponent<Projectile>();

		if (givenProjectile == null) {
			return;
		}

		givenProjectile.transform.SetParent(projectileHazardContainer);

		// Add random spread
		if (spreadModifier > 0){
			// Offsets x and y each by up to plus or minus spreadModifier before the vector is
			// applied; for example 0.2 moves a direction of (1,0) to somewhere in (0.8..1.2,
			// -0.2..0.2), without renormalizing.
			spreadVector.x = Random.Range(-1.0f, 1.0f) * spreadModifier;
			spreadVector.y = Random.Range(-1.0f, 1.0f) * spreadModifier;
		}
		else {
			spreadVector = Vector3.zero;
		}

		givenProjectile.parentObject = gameObject;
		// The move vector is a unit direction plus spread, so projectile speed must come from the
		// projectile itself.
		givenProjectile.moveVector = attackVector + spreadVector;
		
		givenProjectile.attackBox.SetAttackInfo(projectileSkillCategory, projectileSkillID);
			
		// Play shoot audio
		if (shootAudioID != string.Empty){
			SoundManager.PlayAudioWithDistance (shootAudioID, transform.position);
		}
	}
}
