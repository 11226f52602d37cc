/*
 * Runs a fire ring that strikes a fixed number of times at 0.125-second intervals, widening its
 * collider and speeding its flames on each hit. It ends with a larger final hit and an explosion.
 * isEmpowered must be set before Start, which adds two hits. When the interval stopwatch finishes,
 * Reset ends the attack, emits smoke and destroys the object after a short delay.
 */
using UnityEngine;

public class CircleBurner : MonoBehaviour
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/CircleBurner.prefab");
            }
            return prefab;
        }
    }

    public Attack attack;
    public CircleCollider2D atkCollider;
    public ParticleSystem flamePartSys;
    private ParticleSystem.MainModule partSysMain;
    private ParticleEffect smokeEmitter;
    public ParticleSystem flameEndPartSys;

    public int atkHitCount = 6;
    private float atkInterval = 0.125f;
    public int finalAttackLevel = 3;
    private int atkStopwatchID;
    public bool isEmpowered;
    public bool atkCompleted;
    private int hitCounter;
    private Vector2 currentPosition;

    private void Start()
    {
        hitCounter = 0;

        partSysMain = flamePartSys.main;
        if (isEmpowered)
        {
            atkHitCount += 2;
        }
        // With the default of 6 hits this runs 6 intervals of 0.125 seconds, 0.75 seconds in all;
        // when empowered, 8 intervals run for 1 second.
        atkStopwatchID = ChaosStopwatch.Begin(0f, true, atkInterval, atkHitCount);

        currentPosition = transform.position;
        SoundManager.PlayAudioWithDistance("FireBlastODStart", currentPosition, null, 24f, -1f, 1.1f);
        SoundManager.PlayAudioWithDistance("VacuumExplosion", currentPosition, null, 24f, -1f, 1f);

        PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, currentPosition);
    }

    public void FixedUpdate()
    {
        if (atkCompleted)
        {
            return;
        }

        switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
        {
            case StopwatchState.Running:
                // The collider is off between intervals and on only in the step when an interval
                // is ready, so each interval gives one hit.
                atkCollider.enabled = false;
                break;
            case StopwatchState.Ready:
                hitCounter++;
                // The last hit sets the final attack level, radius 3.75 and an explosion. It
                // assumes each interval produces exactly one Ready step.
                if (hitCounter == atkHitCount)
                {
                    attack.ChangeAttackInfoLevel(finalAttackLevel);
                    partSysMain.startSpeed = 16;
                    flameEndPartSys.Emit(100);
                    atkCollider.radius = 3.75f;
                    CameraController.ShakeCamera(0.5f);
                    FireExplosion.SpawnExplosion(transform.position, 1.5f, 1.25f, 10, 30);
                }
                else
                {
                    // The ring grows with each hit: the first hit gives speed 12.5 and radius
                    // 2.625, and the fifth gives 14.5 and 3.125.
                    partSysMain.startSpeed = 12f + (hitCounter * 0.5f);
                    atkCollider.radius = 2.5f + (hitCounter * 0.125f);
                }
                atkCollider.enabled = true;
                break;
            case StopwatchState.Done:
                Reset();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Public and guarded by atkCompleted, so later calls return at once. It disables the collider,
    /// stops the flames and puts 60 smoke particles one unit to each side.
    /// </summary>
    public void Reset()
    {
        if (atkCompleted)
        {
            return;
        }

        atkCompleted = true;
        atkCollider.enabled = false;
        flamePartSys.Stop();

        currentPosition = transform.position;
        smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
        smokeEmitter.Emit(60, currentPosition + Vector2.left, SmokeEmitter.SmokeOverride);
        smokeEmitter.Emit(60, currentPosition + Vector2.right, SmokeEmitter.SmokeOverride);

        SoundManager.PlayAudioWithDistance("FireballCast", currentPosition);
        if (gameObject != null)
        {
            // Destroy is delayed 0.5 seconds, leaving time for the smoke and the flames to wind
            // down.
            Destroy(gameObject, 0.5f);
        }
    }
}
