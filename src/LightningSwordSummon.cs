/*
 * Runs a summoned blade in two phases: first it orbits a target, then it dashes off and destroys
 * itself. SetVars, called by the spawner right after instantiation, supplies the target, radius,
 * speeds and ult flag. Start then times the orbit. Each FixedUpdate re-aims at the orbit centre
 * until that time runs out. It then switches Movement to a dash along the last aim direction, and
 * the object is destroyed once DashToTarget reports completion.
 */
using UnityEngine;
// This is the core script for the Summoned Lightning Sword that appears around Lightning Swords
public class LightningSwordSummon : MonoBehaviour
{
    #region Static Variables

    private static GameObject prefab;
    /// <summary>
    /// Ult summons orbit for 6 × 0.2 plus their own delay (for example 1.2 + 0.0925 = 1.2925
    /// seconds); normal ones orbit for 0.5 seconds whatever their delay.
    /// </summary>
    private static float orbitDelay = 0.2f;
    #endregion

    #region Static Properties

    public static GameObject Prefab => prefab
        ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningSwordSummon.prefab"));
    #endregion

    #region Public
    public Movement movement;
    public Attack attack;
    public Collider2D attackCol;

    #endregion

    #region Private

    private Transform targetTrans;
    private int delayStopwatchID;
    private bool orbitCompleted;
    private bool moveCompleted;
    private Vector2 attackVec;
    private Vector2 orbitPos;
    private bool isUlt;

    private float atkDelay = 0.2f;

    #endregion

    #region Unity Methods

    private void Start()
    {
        // Start runs after SetVars in the same frame, so isUlt and the orbit values are already
        // set here.
        attackCol.enabled = true;

        // Determines how long this summoned attack can orbit for, based on the given delay.
        if (isUlt)
        {
            delayStopwatchID = ChaosStopwatch.Begin(orbitDelay * 6f + atkDelay);
        }
        else
        {
            delayStopwatchID = ChaosStopwatch.Begin(orbitDelay * 2.5f);
        }

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(1,
            attack.transform.position - (Vector3)attackVec * (movement.orbitRadius - 1));
        SoundManager.PlayWithDistAndSPR("LightningBurst", transform.position, 1.2f);
    }

    private void FixedUpdate()
    {
        // Orbit Physics - control the movement of the summon around its parent object and then dash off towards a valid enemy.
        if (!orbitCompleted)
        {
            // Re-aiming every step means the dash at the end of the orbit follows the target's
            // latest position.
            HandleTargetting();

            // Change the state to dashing when the stopwatch is complete.
            if (ChaosStopwatch.Check(delayStopwatchID))
            {
                orbitCompleted = true;
                movement.orbit = false;
                movement.dashVector = attackVec;
                attack.knockbackOverwriteVector = attackVec;
                attackCol.enabled = false;

                // Only the ultimate's orbit attack increases in strength.
                if (isUlt)
                {
                    attack.ChangeAttackInfoLevel(4);
                }

                attackCol.enabled = true;
            }

            // The dash starts on the next physics step.
            return;
        }

        // Has the Dash behavior resolved?
        if (!moveCompleted)
        {
            if (movement.DashToTarget())
            {
                moveCompleted = true;
                Destroy(gameObject);
            }
        }
    }

    #endregion

    #region Attack methods

    /// <summary>
    /// If the target is gone, the blade keeps orbiting the last known centre; a zero-length offset
    /// normalizes to a zero aim vector.
    /// </summary>
    private void HandleTargetting()
    {
        if (targetTrans != null)
        {
            orbitPos = targetTrans.position;
        }

        attackVec = (orbitPos - (Vector2)transform.position).normalized;
        transform.localEulerAngles = Globals.GetRotationVector(attackVec);
        movement.OrbitTarget(orbitPos, true);
    }

    #endregion

    #region Destruction

    private void OnDestroy()
    {
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(1, attack.transform.position);
        SoundManager.PlayWithDistAndSPR("LightningBurst", transform.position, 1.25f);
    }

    #endregion

    #region Utility Methods

    public void SetVars(Transform givenTrans, Vector2 givenVec, float givenDelay, float givenRange, float givenSpeed,
        float givenOSpeed,
        bool givenUlt)
    {
        targetTrans = givenTrans;
        orbitPos = (Vector2)(targetTrans == null ? transform.position : targetTrans.position);
        attackVec = givenVec;
        atkDelay = givenDelay;
        // The sword passes -offset, so the negated value is the summon's direction out from the
        // target, which sets where the orbit begins.
        movement.InitOrbitAngle(-givenVec);
        movement.orbitRadius = givenRange;
        movement.orbitSpeed = givenOSpeed;
        movement.dashSpeedStat.SetInitialBaseValue(givenSpeed);
        isUlt = givenUlt;
    }

    #endregion
}
