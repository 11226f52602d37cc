/*
 * Boomerang that curves back instead of reversing, replacing the base Update flow. When the
 * primary's flight ends, it spawns a partner at its position, and both return along sideways
 * rebound vectors that blend toward the owner transform given to Init. While returning, each
 * attack-timer cycle toggles createBurst, so lightning bursts come every second cycle, and the
 * primary stretches a ShockLine between itself and its partner.
 */
using UnityEngine;

public class ShockBoomerang : Projectile {

    public CircleCollider2D attackCol;
    public SpriteRenderer topSprite;
    public SpriteRenderer botSprite;

    private Transform otherTrans;

    private Vector2 retVector;

    private ShockLine currentSL;

    /// <summary>
    /// Duration over which the return direction blends from retVector to the owner.
    /// </summary>
    private ChaosQuickStopwatch retStopwatch = new ChaosQuickStopwatch(0.75f);
    /// <summary>
    /// Interval between return-phase pulses; 0.12 when empowered.
    /// </summary>
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.15f);

    private float retLerpValue;

    private bool createBurst = false;
    private Transform parentTrans;

    private bool isEmpowered = false;
    private bool isPrimary = false;

    /// <summary>
    /// Number of ShockLine hits; sets the line's lifetime.
    /// </summary>
    private int streamHitCount = 8;

    private static GameObject prefab;
    public static GameObject Prefab {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ShockBoomerang.prefab"));
        }
    }

    public void Init(Transform givenTrans, bool givenEmp, bool givenPrim = true) {
        parentTrans = givenTrans;
        isPrimary = givenPrim;
        if (givenEmp) {
            isEmpowered = true;
            streamHitCount = 10;
            atkStopwatch.SetDelay(0.12f);
        }
    }

    public override void Start() {
        base.Start();
        if (isPrimary)
            SoundManager.PlayAudioWithDistance("StandardSpin", null, transform, 24f);
    }

    /// <summary>
    /// Base Update isn't called, so there's no shoot announcement or base boomerang logic; flight
    /// expiry runs SetReboundVars once, since boomerangReturning then blocks this branch.
    /// </summary>
    public override void Update() {
        if (CheckMaxLifeTime()) { return; }

        if (boomerangReturning) {
            if (parentTrans == null ||
                Vector2.Distance(transform.position, parentTrans.position) < returningSnapDistance) {
                ResetProjectile();
                return;
            }
        } else {
            if (ChaosStopwatch.Check(flyStopwatchID)) {
                if (isPrimary) {
                    CreatePartnerBoom();
                    atkStopwatch.IsRunning = true;
                }
                SetReboundVars();
            }
        }
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        if (boomerangReturning && parentTrans != null)
        {
            retLerpValue = retStopwatch.TimePercentage;
            // Weight grows with the square of the elapsed fraction: at half the return time the
            // owner direction has weight 0.25.
            moveVector = Vector2.Lerp(retVector, (parentTrans.position - transform.position).normalized, retLerpValue * retLerpValue);

            if (!atkStopwatch.IsRunning) {
                atkStopwatch.IsRunning = true;
                // Toggling each cycle makes bursts alternate, e.g. every 0.3 s at the 0.15 s
                // delay.
                createBurst = !createBurst;
                if (createBurst) {
                    LightningBurst.CreateBurst(this.transform.position, attackBox.atkInfo, 1.5f);
                }
                if (isPrimary && otherTrans != null) {
                    var diff = otherTrans.position - transform.position;
                    // Centred between both boomerangs and rotated perpendicular to the gap between
                    // them, with endWidth spanning that gap.
                    currentSL = (ShockLine)Projectile.CreateProjectile(parentEntity, ShockLine.Prefab, transform.position + diff*0.5f, Globals.GetRotationQuaternion(Globals.GetPerpendicular(diff.normalized, true)));
                    currentSL.moveSpeed = 0f;
                    currentSL.expandTime = 1f/16f;
                    currentSL.endWidth = Vector2.Distance(otherTrans.position, transform.position);
                    currentSL.attackInterval = 0.125f;
                    // Lifetime covers streamHitCount intervals plus a margin: 8 × 0.125 + 0.05 =
                    // 1.05 s, or 1.3 s when empowered.
                    currentSL.flyTime = streamHitCount * 0.125f + 0.05f;
                    currentSL.attackBox.SetAttackInfo(attackBox.GetAtkInfoAtLevel(AtkLevel.Level3));
                    currentSL.finalAtkLevel = AtkLevel.Level3;
                    currentSL.playAudio = false;
                }
            }
        }
    }

    /// <summary>
    /// Enters the return phase: walls are ignored, the attack drops to Level2, speed halves and the
    /// bottom sprite hides.
    /// </summary>
    private void SetReboundVars() {
        boomerangReturning = true;
        goThroughWalls = true;
        attackBox.ChangeAttackInfoLevel(AtkLevel.Level2);
        moveSpeed *= 0.5f;
        // Mixes sideways and backward; if moveVector is (1, 0) and the perpendicular is (0, 1),
        // retVector becomes about (-0.71, 0.71).
        retVector = (Globals.GetPerpendicular(moveVector, isPrimary) - moveVector).normalized;
        moveVector = retVector;
        retStopwatch.IsRunning = true;
        botSprite.enabled = false;
    }

    /// <summary>
    /// The partner copies attack info and direction, is initialised as non-primary and so passes
    /// false as the perpendicular flag in SetReboundVars, and is cross-linked through otherTrans;
    /// copying createBurst keeps both in step.
    /// </summary>
    private void CreatePartnerBoom() {
        var newBoom = (ShockBoomerang)Projectile.CreateProjectile(parentEntity, Prefab, this.transform.position, Globals.GetRotationQuaternion(Globals.GetPerpendicular(moveVector, true)));
        newBoom.attackBox.SetAttackInfo(attackBox.atkInfo);
        newBoom.Init(parentTrans, isEmpowered, false);
        newBoom.moveVector = this.moveVector;
        newBoom.SetReboundVars();
        newBoom.otherTrans = this.transform;
        this.otherTrans = newBoom.transform;
        newBoom.createBurst = this.createBurst;
    }

}
