/*
 * Summons a phantom archer that dashes into place, fires a short series of arrows at random
 * enemies in range, and then vanishes. Update runs a flag-driven sequence: a queued reset
 * overrides everything, then it waits for the FixedUpdate dash to finish, then for the delay
 * stopwatch, then a windup phase (atkStarted) and a release phase (atkCompleted). Each finished
 * attack decrements maxAtkCount before the next one starts. The first attack releases a five-arrow
 * spread at once. Later attacks create a single arrow that is held at arrowSpawn and re-aimed
 * during a random windup, then released. EndAttack queues Reset, which plays departure effects and
 * destroys the object.
 */
using UnityEngine;
using Rewired;
using Rewired.Data;
using System.Collections.Generic;

public class PhantomArcher : Entity
{
    [HideInInspector] public string skillID = string.Empty;
    [HideInInspector] public int skillLv = 1;
    [HideInInspector] public Entity parentEnt;
    [HideInInspector] public List<GameObject> playerSummonsList;
    /// <summary>
    /// Read in Start as the first dash direction; the archer faces the opposite way while sliding
    /// along it.
    /// </summary>
    [HideInInspector] public Vector2 initDashVec;

    private static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Effects/PhantomArcher.prefab")); } }

    private static GameObject projPrefab;
    private static GameObject ProjPrefab { get { return projPrefab ?? (projPrefab = ChaosBundle.Get ("Assets/Prefabs/Projectiles/PhantomArrow.prefab")); } }

    private List<GameObject> targetList;
    public Transform bowArm;
    public Transform arrowSpawn;
    private TargetInfo targetInfo;
    private Vector2 currentPos;
    private int delayStopwatchID;
    private int windStopwatchID;
    /// <summary>
    /// Throttles re-aiming while an arrow is held, so the aim and bow arm update at most once per
    /// 0.125 s.
    /// </summary>
    ChaosQuickStopwatch aimStopwatch = new ChaosQuickStopwatch (0.125f);
    private int resetStopwatchID;
    private bool dashCompleted;
    private bool atkStarted;
    private bool atkCompleted;
    private bool resetQueued;
    private Projectile currentProj;
    Vector2 aimVector;
    Vector3 roteVector;
    Vector3 armVector;
    /// <summary>
    /// Counts completed attacks, not dashes: a reposition or approach dash returns before the
    /// decrement, so five attacks are fired before EndAttack.
    /// </summary>
    int maxAtkCount = 5;
    bool isFirstAtk = true;

    public override void Awake ()
    {
        // Assigned before base.Awake runs, so the flag is already true during the base setup call.
        disablePreventFallCollider = true;

        base.Awake ();
    }

    public override void Start ()
    {
        base.Start ();

        // Reverse mode plays "Dash" while facing away from initDashVec, and starts the 0.15 s
        // delay stopwatch.
        StartDash (initDashVec, true);
        spriteRenderer.material.SetColor ("_OutlineColor", new Color (1f, 1f, 1f, 0.2f));
        currentPos = transform.position + Vector3.up;
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosLightningBurst").Emit (2, currentPos);
        PoolManager.GetPoolItem<AnimEffect> ("ChaosPortal").Play (currentPos, "Spawn");
        ChaosBurst.Spawn (currentPos, 3);
    }

    public override void Update ()
    {
        // Once EndAttack has queued the reset, nothing else runs; the object waits out the 0.25 s
        // stopwatch and then removes itself.
        if (resetQueued) {
            if (ChaosStopwatch.Check (resetStopwatchID))
                Reset ();

            return;
        }

        if (!dashCompleted)
            return;
        
        SetXScale ();

        // This stopwatch starts when a dash begins, so a dash longer than 0.15 s has already used
        // up the delay by the time it completes.
        if (!ChaosStopwatch.Check (delayStopwatchID))
            return;

        if (!atkStarted) {
            atkStarted = true;

            if (!FindTarget ()) {
                EndAttack ();
                return;
            }

            // A sqrMagnitude of 80 is about 8.94 units. A later target farther than that triggers
            // a forward dash toward it, and clearing atkStarted makes FindTarget pick again,
            // possibly another enemy, after the dash.
            if (!isFirstAtk && ((Vector2)(targetInfo.position - transform.position)).sqrMagnitude > 80f) {
                atkStarted = false;
                StartDash ((targetInfo.position - transform.position).normalized, false);
                return;
            }

            anim.Play ("AttackWindup", -1, 0f);
            AimTowardsTarget ();

            // The first attack only winds up for 0.1 s with nothing in hand. Later attacks spawn a
            // level-1 arrow that stays at the bow, with its hitbox off, for 0.15 to 0.25 s.
            if (isFirstAtk)
                windStopwatchID = ChaosStopwatch.Begin (0.1f);
            else {
                CreateProjectile (arrowSpawn.position, aimVector, 1);
                windStopwatchID = ChaosStopwatch.Begin (Random.Range (0.15f, 0.25f));
            }                

            return;
        }

        if (!atkCompleted) {
            if (!isFirstAtk)
                AimTowardsTarget ();
            
            if (ChaosStopwatch.Check (windStopwatchID)) {
                atkCompleted = true;
                // Passing false bypasses the throttle, so the release direction is fresh, and it
                // also stops aimStopwatch.
                AimTowardsTarget (false);
                anim.Play ("AttackRelease", -1, 0);

                if (isFirstAtk) {
                    isFirstAtk = false;
                    CreateSpreadShot ();
                } else {
                    ReleaseProjectile (currentProj, aimVector);
                    currentProj = null;
                }                
            }

            return;
        }

        maxAtkCount--;

        if (maxAtkCount > 0) {
            atkStarted = false;
            atkCompleted = false;
        
            // This has a 35% chance of a reposition dash in a random direction, using reverse mode
            // because isReverse defaults to true. Otherwise a 0.1 s pause comes before the next
            // attack.
            if (Random.value < 0.35f)
                StartDash (Random.insideUnitCircle.normalized);
            else
                delayStopwatchID = ChaosStopwatch.Begin (0.1f);            

            return;
        }

        EndAttack ();
    }

    public override void FixedUpdate ()
    {
        if (dashCompleted)
            return;

        // The dash runs until DashToTarget reports done; then the slide animation is shown at its
        // last frame and Update's attack sequence may proceed.
        if (movement.DashToTarget ()) {
            dashCompleted = true;
            anim.Play ("Slide", -1, 1f);
            movement.MoveToMoveVector (6f);
        }          
    }

    void StartDash (Vector3 givenVec, bool isReverse = true)
    {
        // In reverse mode the archer faces away from the travel direction, for a backward leap;
        // forward mode faces along it.
        FaceTarget (transform.position + (isReverse ? -givenVec : givenVec));
        SetXScale ();

        if (isReverse)
            anim.Play ("Dash", -1, 0f);
        else
            anim.Play ("JumpAttackFront", -1, 0f);

        movement.moveVector = givenVec;
        movement.dashVector = givenVec;

        dashCompleted = false;
        delayStopwatchID = ChaosStopwatch.Begin (0.15f);
    }

    bool FindTarget ()
    {
        // Searches 12 units around the archer, with parentEnt's object and playerSummonsList
        // passed to the search.
        targetList = GetAllTargetsInRange (GameController.enemies, transform.position, 12f, false, playerSummonsList, parentEnt.gameObject, true, ChaosCollisions.layerUpperWallAndObst);

        if (targetList != null && targetList.Count > 0) {
            // Picks a uniformly random enemy rather than the nearest. The shared list is cleared
            // after use.
            targetInfo = GetTargetInfoFromObject (targetList [Random.Range (0, targetList.Count)]);
            targetList.Clear ();

            // A target is rejected if no bow spawn point exists, because both arrow placement and
            // aiming read arrowSpawn.
            if (targetInfo != null && arrowSpawn != null)
                return true;
        }

        return false;
    }

    void AimTowardsTarget (bool useTimer = true)
    {
        // The held arrow is snapped to the bow on every call, even when the aim update below is
        // throttled, so it follows the archer as it moves.
        if (currentProj != null)
            currentProj.transform.position = arrowSpawn.position;

        if ((useTimer && aimStopwatch.IsRunning) || targetInfo == null || targetInfo.transform == null || targetInfo.hurtBoxTransform == null)
            return;

        // With the timer, this restarts the 0.125 s throttle. Without it, the throttle is switched
        // off so the next timed call aims at once.
        aimStopwatch.IsRunning = useTimer;
        FaceTarget (targetInfo.transform.position);
        SetXScale ();

        aimVector = (targetInfo.hurtBoxTransform.position - arrowSpawn.position).normalized;
        roteVector = Globals.GetRotationVector (aimVector);
        armVector = roteVector;

        // The sprite is mirrored by x scale, so the arm angle is negated when facing left, then
        // offset by 90. For example, an aim z of 30 gives 120 facing right and 60 facing left.
        if (!isFacingRight)
            armVector.z *= -1f;

        armVector.z += 90;
        if (bowArm != null)
            bowArm.localEulerAngles = armVector;

        if (currentProj == null)
            return;

        // Refreshes the held arrow's flight time and turns it with the aim.
        currentProj.RefreshFlightTime ();
        currentProj.transform.localEulerAngles = roteVector;
    }

    void CreateSpreadShot ()
    {
        // The volley starts half a unit behind the bow along the aim.
        currentPos = (Vector2)arrowSpawn.position - aimVector * 0.5f;

        // Offsets -2 to 2 spread five arrows symmetrically around aimVector. They use the full
        // skillLv and are released immediately.
        for (int i = 0; i < 5; i++)
            CreateProjectile (currentPos, Globals.GetRotatedCircleVector (24, i - 2, aimVector), skillLv, true);
    }

    void CreateProjectile (Vector2 givenPos, Vector2 givenVec, int givenLv, bool release = false)
    {
        currentProj = Projectile.CreateProjectile (parentEnt, ProjPrefab, givenPos, Globals.GetRotationQuaternion (givenVec));
        currentProj.attackBox.SetAttackInfo (skillCategory, skillID, givenLv);
        currentProj.Show ();
        // Hit and wall colliders stay off until ReleaseProjectile, so a held arrow neither damages
        // enemies nor collides with walls.
        currentProj.attackBox.gameObject.SetActive (false);
        currentProj.wallCollider.gameObject.SetActive (false);

        if (release) {
            ReleaseProjectile (currentProj, givenVec, false);
            currentProj = null;
        }
    }

    void ReleaseProjectile (Projectile givenProj, Vector2 givenVec, bool givenDisable = true)
    {
        if (givenProj == null)
            return;

        givenProj.transform.localEulerAngles = Globals.GetRotationVector (givenVec);

        givenProj.moveVector = givenVec;
        // Knockback is forced along the flight direction.
        givenProj.attackBox.knockbackOverwriteVector = givenVec;
        givenProj.attackBox.gameObject.SetActive (true);
        givenProj.wallCollider.gameObject.SetActive (true);

        SoundManager.PlayAudioWithDistance ("ArcherAttackRelease", transform.position);
        SoundManager.PlayAudioWithDistance ("ArcherArrow", transform.position);
        
        // At speed 40 for 0.3 s, an arrow covers about 12 units, the same as the search radius.
        // Spread arrows get givenDisable false, so a hit does not disable them; single arrows are
        // disabled on hit.
        givenProj.moveSpeed = 40f;
        givenProj.flyTime = 0.3f;
        givenProj.RefreshFlightTime ();
        givenProj.goThroughWalls = false;
        givenProj.disableOnHit = givenDisable;
        givenProj.projectileSpriteRenderer.material.SetColor ("_OutlineColor", new Color (1f, 1f, 1f, 0.1f));
    }

    void EndAttack ()
    {
        anim.Play ("GroundSlam", -1, 0.3f);

        // Arms Update's reset branch, which destroys the archer 0.25 s later.
        resetStopwatchID = ChaosStopwatch.Begin (0.25f);
        resetQueued = true;
        currentPos = (Vector2)transform.position + Vector2.up;
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosLightningBurst").Emit (3, currentPos);
        SoundManager.PlayWithDistAndSPR ("ChaosLightningCrackle", currentPos, 1f);
    }

    void Reset ()
    {
        currentPos = (Vector2)transform.position + Vector2.up;
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosChargeEffect").Emit (3, currentPos, ParticleEffectOverrides.StartLifeTime0p25);
        PoolManager.GetPoolItem<AnimEffect> ("ChaosPortal").Play (currentPos, "Depart");
        SoundManager.PlayAudioWithDistance ("EnemyDead", currentPos, null, 24f, -1f, Random.Range (1.1f, 1.2f));
        // Departure effects are placed first, at the body height used by the spawn effects, before
        // the object is destroyed.
        Destroy (gameObject);
    }
}
