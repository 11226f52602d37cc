/*
 * A thrown anchor that spins in flight and, after landing, repeatedly fires lightning streams from
 * streamTrans back to the parent transform set by SetParentInfo. Each interval fires only while
 * the parent has health, is within 12.5 units and is in line of sight. When the burst stopwatch is
 * done and no stream remains, it bursts and destroys itself. A landing over a pit ends it through
 * base destruction instead. The whole object is removed once its lifetime stopwatch stops running,
 * in flight or not.
 */
using UnityEngine;

public class ThunderAnchor : ThrownItem
{
    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            { prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThunderAnchor.prefab"); }
            return prefab;
        }
    }

    [HideInInspector]
    public Vector2 positionOffset;

    public Transform streamTrans;

    private Transform parentTrans;
    private Health parentHealth;

    public float lifeTime = 10f;
    /// <summary>
    /// Constructed with 1, then Start replaces the delay with lifeTime.
    /// </summary>
    ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(1f);

    private int burstStopwatchID;
    private int burstCount = 5;

    private float burstDelay = 0.75f;
    private bool startDelayed = false;

    private string skillCat = string.Empty;
    private string skillID = string.Empty;
    private float hitInterval = 0.0825f;

    private LightningStream currentLS;
    private Vector2 currentPosition;

    public bool isEmpowered;

    public override void Start()
    {
        base.Start();

        lifeStopwatch.SetDelay(lifeTime);

        // This runs in Start and replaces any count already given through SetBurstInfo.
        if (isEmpowered)
        {
            burstCount = 7;
        }

    }

    public override void FixedUpdate()
    {
        // This is checked first, so the lifetime limit applies both during flight and after
        // landing.
        if (!lifeStopwatch.IsRunning && gameObject != null)
        {
            Destroy(gameObject);
            return;
        }

        if (throwComplete)
        {
            // After landing, the base flight step is skipped and this switch alone drives the
            // bursts.
            switch (ChaosStopwatch.CheckInterval(burstStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    ShootLightningStream();
                    break;
                case StopwatchState.Done:
                    // Unity's null check is true for a destroyed stream, so the anchor waits until
                    // the last stream is gone.
                    if (currentLS == null && gameObject != null)
                    {
                        LightningBurst.CreateBurst(transform.position + Vector3.up,
                            string.Empty, string.Empty, 1, 1f);
                        Destroy(gameObject);

                    }
                    break;
                default:
                    break;
            }

            return;
        }

        base.FixedUpdate();
        // This uses the live stopwatch percentage and replaces any rotation set by the base step.
        spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation,
            endRotation, PercentComplete);
    }

    private void LateUpdate()
    {
        if (throwComplete)
        { return; }

        //fix sorting layer
        if (spriteRenderer != null)
        {
            spriteRenderer.sortingLayerName = heightLerpValue > 2f ? "UI" : "Actor";
        }
    }

    public override void OnLanding()
    {
        currentPosition = transform.position;

        // destroyAfterLanding must be set before base.OnLanding, which reads it to schedule
        // destruction.
        destroyAfterLanding = !Globals.IsCircleClear(currentPosition, 0.25f, ChaosCollisions.layerPit);

        LightningBurst.CreateBurst(currentPosition, string.Empty, string.Empty, 1, 1f);
        Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, currentPosition);

        base.OnLanding();

        if (destroyAfterLanding)
        { return; }

        // The first argument is burstDelay when startDelayed, otherwise 0. The field defaults to
        // false, but SetBurstInfo defaults it to true.
        burstStopwatchID = ChaosStopwatch.Begin(startDelayed ?
            burstDelay : 0f, true, burstDelay, burstCount);
    }

    public override void ThrowToTargetVector(Vector2 givenPosition)
    {

        base.ThrowToTargetVector(givenPosition);

        // InitThrow already measured flight time from the unshifted target, so the offset only
        // moves where the path ends.
        targetPosition += positionOffset;

        reverseRotation = givenPosition.x > transform.position.x;

        // This negates the stored count in place. A count of 1 becomes -1, so the end z is -360.
        if (reverseRotation)
        { rotationCount = -rotationCount; }

        startRotation = Vector3.zero;

        endRotation = Vector3.zero;
        endRotation.z += 360f * rotationCount;

    }

    public void SetParentInfo(Transform givenTrans, Health givenHealth)
    {
        parentTrans = givenTrans;
        parentHealth = givenHealth;
    }

    public void SetSkillInfo(string givenCategory, string givenID)
    {
        skillCat = givenCategory;
        skillID = givenID;
    }

    public void SetBurstInfo(int givenCount, float givenDelay, bool givenStart = true)
    {
        burstCount = givenCount;
        burstDelay = givenDelay;
        startDelayed = givenStart;
    }

    private static float maxDistance = 12.5f;
    private void ShootLightningStream()
    {
        currentPosition = transform.position;

        // A missing or dead parent stops the burst stopwatch and fires nothing.
        if (parentTrans == null || parentHealth == null ||
            parentHealth.CurrentHealthValue <= 0)
        {
            ChaosStopwatch.Stop(burstStopwatchID);
            return;
        }

        else if (Vector2.Distance(currentPosition,
            parentTrans.position) <= maxDistance &&
            Entity.HasLineOfSight(currentPosition, parentTrans.position, maxDistance,
            ChaosCollisions.layerUpperWallAndObst, false))
        {
            currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab,
                transform.parent, streamTrans.position);

            // The stream follows the parent transform and hits at hitInterval, 0.0825 s.
            currentLS.targetTrans = parentTrans;
            currentLS.attack.SetAttackInfo(skillCat, skillID, 1, false);
            currentLS.hitInterval = hitInterval;
        }

    }

}
