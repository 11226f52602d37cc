/*
 * Flies a lightning projectile along a weaving path, then lifts it, drops it onto a nearby enemy
 * and fires a lightning burst there. Init stores the heading and the empowered or ultimate tuning
 * before Start runs. Start turns the arc range into a time per sway. FixedUpdate steers each sway,
 * sometimes reverses the heading, and counts sways until the path ends. Update then plays the
 * Rise, Land and burst steps in turn, and a wall hit ends the path early.
 */
using UnityEngine;
using System.Collections.Generic;

/* this script contains the code for a shock dragon. shock dragons move linearly, then move in arches, create shockburst orbs, then die
*/
public class ShockDragon : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShockDragon.prefab"));
        }
    }

    #region Variables

    private static int emitCount = 10;
    public ParticleSystem lightEmitter;
    public Renderer trailRenderer;
    public Transform spriteTrans;

    /// <summary>
    /// Restarted after every sway, so each sway gets one full run from 0 to 1 of its time
    /// percentage.
    /// </summary>
    private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(1f);
    private int skillLevel = 0;
    private int shotIndex = 0;
    private float arcRange = 4f;
    private float arcAccuracy = 1.125f;
    private float arcVariance = 1.25f;
    private int arcMaxCount = 4;

    public bool isEmpowered = false;
    public bool isUltimate = false;
    
    List<GameObject> excludeList;

    #endregion

    #region Indev Variables/Connections

    //arch parameters
    private float arcLerpValue; //float used to lerp between points in the arch. ex, if the arc is located from -5 to 5 on a plane, then this value would decide which position from -1 to 1 to apply arctan to
    private bool arcPositive = false; //boolean to go between left and right movement
    private bool arcCompleted = false; //flag to determine when to auto destroy the dragon
    private float burstRadius = 2f;
    private int arcCounter = 0;
    /// <summary>
    /// Number of sways before the next reversal of the heading; FixedUpdate doubles it after each
    /// reversal.
    /// </summary>
    private int arcFlipCount = 2;
    private bool arcFlipped = false;

    //vectors
    private Vector2 initMoveVector;
    private Vector2 lerpExtVector;
    private Vector2 boundVector;
    private Vector2 currentPosition;

    //booleans
    private bool riseStarted;
    private bool riseCompleted;
    private int dropStopwatchID = -1;

    private bool dropCompleted = false;
    private bool useParentPosition = false;

    #endregion

    #region Generic Initialization

    //Generic initialization function called on a spawn of a shock dragon
    public void Init(Vector2 givenVector, int givenLevel, int givenIndex, bool isPos, bool isEmp, bool isUlt, List<GameObject> givenList)
    {
        initMoveVector = givenVector; //sets the "init" vector, or main guiding vector, for the rest of the arch arithmetic
        moveVector = givenVector;
        skillLevel = givenLevel;
        shotIndex = givenIndex;
        excludeList = givenList;
        arcPositive = isPos;

        // Empowered tuning: a faster, longer and wider path with a bigger drop burst. With speed
        // 42 and range 5.25, each sway lasts 5.25 / 42 = 0.125 s.
        if(isEmp)
        {
            isEmpowered = true;
            moveSpeed = 42f;
            arcRange = 5.25f;
            arcMaxCount = 5;
            arcAccuracy = 1f;
            arcVariance = 1f;

            burstRadius = 3f;
        }

        // Ultimate tuning is applied after the empowered tuning, so its range and arc counts
        // replace any empowered ones.
        if(isUlt)
        {
            isUltimate = true;
            arcRange = 8f;
            arcFlipCount = 1;
            arcMaxCount = 3;

            goThroughWalls = true;
            useParentPosition = true;
        }
    }

    #endregion

    #region Main Functionality

    public override void Start()
    {
        base.Start();

        if (projectileShootEvent != null)
        {
            projectileShootEvent(this);
        }

        // Sideways offset at the ends of each sway, at right angles to the starting heading.
        boundVector = Globals.GetPerpendicular(initMoveVector) * arcVariance;
        // Sway time is range over speed; Max(1, ...) keeps a zero or tiny speed from dividing by
        // zero or stretching the time past the range in seconds.
        arcStopwatch.SetDelay((arcRange / Mathf.Max(1, moveSpeed)), false, true);

        if(lightEmitter != null)
        {
            // Seeding the emitter with the shot index makes dragons fired together show different
            // particle patterns.
            lightEmitter.randomSeed = (uint)shotIndex;
            lightEmitter.Play();
            lightEmitter.Emit(emitCount);
        }

        if(spriteTrans != null)
        {
            spriteTrans.localEulerAngles = Globals.GetRotationVector(initMoveVector);
        }

        PlayBounceAudio();
    }

    public override void Update()
    {
        // Nothing happens here while the path runs; FixedUpdate drives the movement until
        // arcCompleted is set.
        if (!arcCompleted)
        {
            return;
        }

        //Play Rise effect, create small burst
        if(!riseCompleted)
        {
            if (!riseStarted)
            {
                // This block runs once on the first frame after the path ends: the dragon stops,
                // faces up, and draws on the overlay layer so it shows above the scene while
                // rising.
                riseStarted = true;
                rigidbody2D.velocity = Vector2.zero;
                spriteTrans.localEulerAngles = Globals.GetRotationVector(Vector2.up);
                anim.Play("Rise", -1, 0f);
                trailRenderer.sortingLayerName = "OverlayDoodad";
                trailRenderer.sortingOrder = 10;
                projectileSpriteRenderer.sortingLayerName = "OverlayDoodad";
                projectileSpriteRenderer.sortingOrder = 10;

                if (lightEmitter != null)
                {
                    lightEmitter.Emit(emitCount);
                }

                if(isUltimate)
                {
                    // Ultimate dragons wait longer by shot index before dropping, so they land one
                    // after another: index 2 waits 0.3 s.
                    dropStopwatchID = ChaosStopwatch.Begin(shotIndex * 0.15f);
                }

                SoundManager.PlayWithDistAndSPR("Shockwave", transform.position);
            }
            else
            {
                // Landing waits until the drop timer is done and the Rise animation has finished.
                if (!ChaosStopwatch.Check(dropStopwatchID) || !anim.AnimPlayed(1f))
                {
                    return;
                }

                riseCompleted = true;
                rigidbody2D.velocity = Vector2.zero;
                spriteTrans.localEulerAngles = Globals.GetRotationVector(Vector2.down);
                anim.Play("Land", -1, 0f);

                //find a target
                currentPosition = useParentPosition && parentObject != null ? parentObject.transform.position : transform.position;
                // Picks a random point up to 3 units from the start, cut short by the linecast
                // against all layers, as the centre of the enemy search.
                currentPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (Random.insideUnitCircle * 3f), ChaosCollisions.layerAll);
                // Looks for the closest enemy within 12 units that is not in excludeList; if none
                // is found, the dragon lands at the random point.
                nextTargetInfo = Entity.GetClosestTarget(GameController.enemies, currentPosition, 12f, false, excludeList, parentObject, true, ChaosCollisions.layerAll);

                if (nextTargetInfo != null)
                {
                    currentPosition = nextTargetInfo.position;
                }

                // Adds a random offset of up to half the burst radius, again cut short by a
                // linecast.
                transform.position = Globals.GetLinecastVector(currentPosition, currentPosition + (Random.insideUnitCircle * burstRadius * 0.5f), ChaosCollisions.layerAll);
            }
            
            return;
        }

        //end of arc, play land effect, damaging aoe burst and creates lingering, close range shockburst
        if (!dropCompleted && anim.AnimPlayed(1f))
        {
            dropCompleted = true;

            if (lightEmitter != null)
            {
                lightEmitter.Emit(emitCount);
                // Unparenting lets the emitter's last particles play for 0.5 s after the
                // projectile is reset.
                lightEmitter.transform.SetParent(null);
                Destroy(lightEmitter.gameObject, 0.5f);
                lightEmitter = null;
            }
            CreateDropBurst(transform.position);

            ResetProjectile();
        }
    }

    public override void FixedUpdate()
    {
        if (arcCompleted)
        {
            return;
        }

        //fixed update contains the arching logic so that it looks smooth
        arcLerpValue = arcStopwatch.TimePercentage;

        // The offset moves from one bound to the other across each sway, and arcPositive sets
        // which way it moves. The sum is normalised, so speed stays the same while the heading
        // sways.
        lerpExtVector = arcAccuracy * Vector2.Lerp(-boundVector, boundVector, arcPositive ? arcLerpValue : 1 - arcLerpValue);
        moveVector = (initMoveVector + lerpExtVector).normalized;
        rigidbody2D.velocity = moveVector * moveSpeed;
        spriteTrans.localEulerAngles = Globals.GetRotationVector(moveVector);

        if(attackBox != null)
        {
            attackBox.knockbackOverwriteVector = moveVector;
        }

        if(arcLerpValue >= 1f)
        {
            // Restarts the stopwatch for the next sway. Walls are ignored from the end of the
            // first sway on.
            arcStopwatch.IsRunning = true;
            arcPositive = !arcPositive;
            arcCounter++;
            goThroughWalls = true;

            // Default run (flip 2, max 4): sway 1 continues, sway 2 reverses the heading (flip
            // becomes 4), sway 3 continues, sway 4 ends the path.
            if (arcCounter < arcMaxCount)
            {
                // Ultimate run (flip 1, max 3): sway 1 reverses and sets flip to 2, which then
                // doubles to 4; sway 2 continues, sway 3 ends.
                if (arcCounter < arcFlipCount)
                {
                    if(isUltimate)
                    {
                        PlayBounceAudio();
                    }
                    return;
                }
                else
                {
                    if (isUltimate)
                    {
                        arcFlipCount = 2;
                    }
                }

                // Reverses the main heading so the dragon comes back along its path.
                initMoveVector = -initMoveVector;
                
                arcFlipCount += arcFlipCount;
                arcFlipped = !arcFlipped;
                // Reversed passes hit one level higher. Switching the attack box off and on again
                // makes it register targets anew for the new pass.
                attackBox.ChangeAttackInfoLevel(arcFlipped ? skillLevel + 1 : skillLevel);
                attackBox.gameObject.SetActive(false);
                attackBox.gameObject.SetActive(true);

                PlayBounceAudio();
            }
            else
            {
                arcCompleted = true;
            }
        }

    }

    public override void HandleWallCollision(Collider2D other)
    {
        // A wall hit ends the path at once. Landing then searches from the parent object's
        // position, if there is one.
        arcCompleted = true;
        useParentPosition = true;
    }

    #endregion

    #region Arc Burst

    private void CreateDropBurst(Vector2 givenPosition)
    {
        // The drop burst always uses attack level 3; empowered dragons also get a certain shock
        // chance.
        attackBox.ChangeAttackInfoLevel(3);

        if(isEmpowered)
        {
            attackBox.atkInfo.shockChance = 1f;
        }

        AttackInfo.SetFloorTargets(attackBox.atkInfo.targetNames);
        LightningBurst.CreateBurst(givenPosition, attackBox.atkInfo, burstRadius);

        // Empowered dragons that are not ultimate add a second burst at half the radius, with
        // empty skill category and ID.
        if(isEmpowered && !isUltimate)
        {
            LightningBurst.CreateBurst(givenPosition, string.Empty, string.Empty, 1, burstRadius * 0.5f);
        }

        SoundManager.PlayAudioWithDistance("ThunderClap", givenPosition, null, 24f, 0.25f, 1f);
        CameraController.ShakeCamera(0.2f);
    }

    void PlayBounceAudio()
    {
        SoundManager.PlayAudioWithDistance("ThunderBounce", (Vector2)transform.position, null, 24f, 0.35f, SoundManager.StandardPitchRange);
    }

    #endregion

}
