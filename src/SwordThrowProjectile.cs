/*
 * A thrown sword that flies outward, optionally curving along an arc, then heads back to
 * parentTrans and resets once it is within returningSnapDistance. Update watches the fly
 * stopwatch; when it has expired it switches to the return phase, emits dust bursts, moves the
 * attack box to level 2 and recalculates damage. An empowered throw first stops in place, spawns a
 * second sword that returns straight away with level-2 attack info, raises its own attack to level
 * 3, and waits out empoweredStopwatch before returning. FixedUpdate steers, using the arc while
 * useArc is set, otherwise homing on parentTrans while returning.
 */
using UnityEngine;

using Rewired;

public class SwordThrowProjectile : Projectile
{
    #region Properties and Variables

    private static GameObject prefab;

    public static GameObject Prefab
    {
        // Loads the prefab from the bundle on first access and caches it in the static field for
        // later calls.
        get { return prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/Projectiles/SwordThrow.prefab"); }
    }

    #region Empowered

    /// <summary>
    /// Length of the empowered pause, during which FixedUpdate stops steering.
    /// </summary>
    public ChaosQuickStopwatch empoweredStopwatch = new ChaosQuickStopwatch(0.25f);
    /// <summary>
    /// This instance takes the grey shadow color during the empowered effect, and the spawned copy
    /// takes the white actual color.
    /// </summary>
    static Color empShadowColor = new Color(0.6f, 0.6f, 0.6f, 0.8f);
    static Color empActualColor = new Color(1f, 1f, 1f, 0.6f);

    [HideInInspector]
    public Transform parentTrans;

    [HideInInspector]
    public bool isEmpowered = false;
    private bool empoweredEffectStarted;
    private bool empoweredEffectFinished;
    private SwordThrowProjectile empoweredSTP;

    #endregion

    #region Burst Dust
    private ChaosQuickStopwatch dustTimer;
    private float dustInterval = 0.1f;
    #endregion

    #region Arcing variables

    /// <summary>
    /// InitArcVars replaces this 0.25s delay with flyTime, so the curve spans the whole outward
    /// flight.
    /// </summary>
    private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(0.25f);
    public bool useArc;
    public bool positiveArc;

    /// <summary>
    /// Scales the sideways vector added to the initial direction before normalizing; the bounds are
    /// unit vectors, so the offset is at most 0.625.
    /// </summary>
    public float arcBias = 0.625f;
    private float arcLerpValue;

    private Vector2 initMoveVector;
    private Vector2 lerpExtVector;
    private float rotationalAngle;
    private Vector2 rightBound;
    private Vector2 leftBound;
    #endregion

    #endregion

    #region MonoBehaviour
    public override void Start()
    {
        base.Start();
        // Built in Start, so a dustInterval value assigned before Start takes effect.
        dustTimer = new ChaosQuickStopwatch(dustInterval);
        // InitArcVars reads moveVector, so the launch direction must already be set when Start
        // runs.
        if (useArc)
            InitArcVars();
    }


    public override void Update()
    {
        if (CheckMaxLifeTime()) { return; }
        if (ChaosStopwatch.Check(flyStopwatchID))
        {
            // handles parenting edge cases (bursts on death and knockbacks)
            if (parentObject == null || parentTrans == null)
            {
                ResetProjectile();
                return;
            }

            // Turns off the arc so FixedUpdate takes the homing branch from now on.
            useArc = false;

            // Fires again each time the timer lapses, so a dust ring appears every dustInterval
            // for as long as the sword is returning.
            if (!dustTimer.IsRunning)
            {
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1f, -1f, transform.position);
                dustTimer.IsRunning = true;
            }

            // Move back to parent when flyTime runs out
            if (!boomerangReturning)
            {
                // The flag keeps the level change and damage recalculation to the first frame of
                // the return phase.
                boomerangReturning = true;
                if (attackBox != null)
                {
                    // A normal throw switches the box back on further down in the same frame; an
                    // empowered one leaves it off until the pause ends.
                    attackBox.gameObject.SetActive(false);
                    attackBox.ChangeAttackInfoLevel(2);
                }
                UpdateCalculatedDamage(true);
            }
            if(!isEmpowered || empoweredEffectFinished)
            {
                if (attackBox != null) { attackBox.gameObject.SetActive(true); }
                if (boomerangReturning && Vector2.Distance(transform.position, parentTrans.position) < returningSnapDistance)
                { ResetProjectile(); return; }
            }
            else
            {
                if (!empoweredEffectStarted)
                { // Activate empowered effect - slow down, shoot off normal sword projectile, empower own attack
                    // Zeroing moveVector holds the sword in place, since FixedUpdate skips
                    // steering for the whole pause.
                    moveVector = Vector2.zero;
                    empoweredEffectStarted = true;
                    empoweredStopwatch.IsRunning = true;
                    // The copy has flyTime 0 and already has boomerangReturning set, so it returns
                    // at once and never runs its own level-2 switch; its attack info is set
                    // directly below instead.
                    empoweredSTP = Globals.ChaosInst<SwordThrowProjectile>(Prefab, transform.parent, transform.position);
                    empoweredSTP.flyTime = 0f;
                    empoweredSTP.parentObject = parentObject;
                    empoweredSTP.parentEntity = parentEntity;
                    empoweredSTP.parentTrans = parentTrans;
                    empoweredSTP.boomerangReturning = true;
                    // Runs while isEmpowered is true, so the collision modifier becomes 3 before
                    // atkInfo is copied to the copy.
                    UpdateCalculatedDamage(true);
                    empoweredSTP.attackBox.SetAttackInfo(attackBox.atkInfo, 2);
                    attackBox.ChangeAttackInfoLevel(3);
                    empoweredSTP.projectileSpriteRenderer.color = empActualColor;
                    projectileSpriteRenderer.color = empShadowColor;
                }
                else
                { // wait until effect is over, then turn off isEmpowered so the boomerang returns normally, and return to parent
                    // Once the stopwatch stops, the next Update takes the normal branch: it
                    // switches the attack box on and checks the snap distance.
                    empoweredEffectFinished = !this.empoweredStopwatch.IsRunning;
                }
            }
        }
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (isEmpowered && empoweredEffectStarted && !empoweredEffectFinished)
        { // skip updates for empowered circling effect
            return;
        }
        if (useArc)
        {
            arcLerpValue = arcStopwatch.TimePercentage;
            // With positiveArc set, progress 0 gives rightBound × 0.625, and 0.5 gives zero
            // because the bounds are opposite, so the sword points along its launch direction
            // mid-flight. Progress 1 gives leftBound, so the path sweeps from one side to the
            // other.
            lerpExtVector = arcBias * Vector2.Lerp(rightBound, leftBound, (positiveArc) ? arcLerpValue : 1 - arcLerpValue);
            moveVector = (initMoveVector + lerpExtVector).normalized;
        }
        // begin move towards parent after the projectile's flyTime runs out
        else if (boomerangReturning && parentTrans != null)
        {
            moveVector = (parentTrans.position - transform.position).normalized;
        }
        // Not reached during the empowered pause, so knockback keeps the last direction set before
        // it.
        attackBox.knockbackOverwriteVector = moveVector;
    }
    #endregion

    #region Projectile Implementation

    private void InitArcVars()
    {
        initMoveVector = moveVector;
        arcStopwatch.SetDelay(flyTime, false, true);
        // Worked case: a launch direction of (0,1) gives angle 0, so rightBound is (1,0) and
        // leftBound is (-1,0). A direction of (1,0) gives 90° with the sign flipped, so rightBound
        // is (0,-1) and leftBound is (0,1). Either way both bounds are perpendicular to the launch
        // direction.
        rotationalAngle = Vector3.Angle(Vector3.up, initMoveVector) * Mathf.Deg2Rad * ((initMoveVector.x > 0) ? -1 : 1);
        rightBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));
        rotationalAngle += Mathf.PI;
        leftBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));
    }


    public override void ResetProjectile()
    {
        base.ResetProjectile();
        // The wind twirl gets a random tilt of ±30°, flipped by a further 180° half the time.
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, transform.position, ParticleEffectOverrides.FlipX, new Vector3(0, 0, Random.Range(-30f, 30f) + ((Globals.RandBool) ? 0 : 180)));
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, -1f, -1f, transform.position);
    }


    public override void UpdateCalculatedDamage(bool initDamageOverride = false)
    {
        // Assigned before the base call, so the base calculation runs with an empowered modifier
        // of 3 or a normal one of 2.
        projectileCollisionModifier = (isEmpowered) ? 3 : 2;
        base.UpdateCalculatedDamage(initDamageOverride);
    }
    #endregion
}
