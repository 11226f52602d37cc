/*
 * Plays one-shot dust bursts from two child particle systems, a circle emitter and a directional
 * burst emitter. Awake caches both systems and their authored start values, so an emit call can
 * restore them when the caller passes -1. With a parent set by Initialize, LateUpdate keeps the
 * emitter on that parent's position and the object stays active. Without a parent, each emit
 * schedules one shared disable through DelayedDisable after the burst's lifetime.
 */
using System.Collections;
using UnityEngine;

public class DustEmitter : MonoBehaviour
{

    // The particle count of a standard circle outburst, EmitCircle's own default.
    public const int DefaultOutburstAmount = 40;

    static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/DustEmitter.prefab");
            }

            return prefab;
        }
    }


    Transform parentTrans;
    ParticleSystem circPartSys, dirPartSys;
    /// <summary>
    /// Authored start values, read once in Awake. The -1 sentinel falls back to them, so an
    /// override from one call does not carry into the next.
    /// </summary>
    float dirOriSpeed, dirOriSize, dirOriLife, circOriSpeed, circOriSize, circOriLife;
    ParticleSystem.ShapeModule circleShapeModule;
    /// <summary>
    /// Shared by every DelayedDisable coroutine, so overlapping bursts extend one countdown instead
    /// of each disabling the object.
    /// </summary>
    ChaosQuickStopwatch disableStopwatch = new ChaosQuickStopwatch(1f);

    void Awake()
    {
        dirPartSys = transform.Find("DustDirectionalBurstEmitter").GetComponent<ParticleSystem>();
        circPartSys = transform.Find("DustCircleEmitter").GetComponent<ParticleSystem>();
        circleShapeModule = circPartSys.shape;
        dirOriSpeed = dirPartSys.startSpeed;
        dirOriSize = dirPartSys.startSize;
        dirOriLife = dirPartSys.startLifetime;
        circOriSpeed = circPartSys.startSpeed;
        circOriSize = circPartSys.startSize;
        circOriLife = circPartSys.startLifetime;
    }

    void LateUpdate()
    {
        // Decouple emitter from parent transform
        if (parentTrans != null)
        {
            transform.position = parentTrans.position;
        }
    } // END LateUpdate()

    public void Initialize(Transform givenTrans)
    {
        // A non-null parent turns off auto-disable in both emit methods and in StopEmissions;
        // passing null turns it back on.
        parentTrans = givenTrans;
    }

    public void EmitCircle(int particleCount = 40, float scale = 1, float startSpeed = -1, float startSize = -1, Vector3? emitPosition = null, Vector3? emitterRotation = null)
    {
        gameObject.SetActive(true);

        // Update position
        if (emitPosition != null)
        {
            transform.position = emitPosition.Value;
        }
        else if (parentTrans != null)
        {
            transform.position = parentTrans.position;
        }

        // The scale becomes the shape radius directly, so a scale of 2 spreads particles over a
        // radius of 2 units.
        circleShapeModule.radius = scale;
        circPartSys.startSpeed = startSpeed == -1 ? circOriSpeed : startSpeed;
        circPartSys.startSize = startSize == -1 ? circOriSize : startSize;

        if (emitterRotation != null)
        {
            circPartSys.transform.localEulerAngles = emitterRotation.Value;
        }
        // Emit
        circPartSys.Emit(particleCount);
        // If we dont have a parent we should disable ourselves after one totalPlayTimes
        if (parentTrans == null && gameObject.activeSelf)
        {
            // Waits for the authored lifetime, which EmitCircle never changes, so the wait fits
            // every circle burst.
            StartCoroutine(DelayedDisable(circOriLife));
        }
    } // END EmitCircle()

    public void EmitDirBurst(int particleCount = 10, float targetAngle = 0, float startSpeed = -1, float startSize = -1, float startLife = -1, Vector3? emitPosition = null)
    {
        gameObject.SetActive(true);

        // Update position
        if (emitPosition != null)
        {
            transform.position = emitPosition.Value;
        }
        else if (parentTrans != null)
        {
            transform.position = parentTrans.position;
        }

        // The angle is added to a 270 degree X tilt, so a targetAngle of 0 gives (270, 270, 0) and
        // 90 gives (360, 270, 0).
        dirPartSys.transform.localEulerAngles = new Vector3(270 + targetAngle, 270, 0);
        dirPartSys.startSpeed = startSpeed == -1 ? dirOriSpeed : startSpeed;
        dirPartSys.startSize = startSize == -1 ? dirOriSize : startSize;
        // Unlike the circle emitter, the lifetime can be overridden here, which is why the disable
        // below reads the live startLifetime.
        dirPartSys.startLifetime = startLife == -1 ? dirOriLife : startLife;

        dirPartSys.Emit(particleCount);
        if (parentTrans == null && gameObject.activeSelf)
        {
            StartCoroutine(DelayedDisable(dirPartSys.startLifetime));
        }
    } // END EmitDirBurst()

    public void StopEmissions()
    {
        circPartSys.Stop();
        dirPartSys.Stop();
        if (parentTrans == null)
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator DelayedDisable(float givenValue)
    {
        // If we have more than one delay running, append to the last...
        if (disableStopwatch.IsRunning)
        {
            // A later burst only resets the running countdown and then exits, so only the first
            // coroutine waits and disables the object.
            disableStopwatch.SetDelay(givenValue, true, true);
            yield break;
        }

        // Disable
        disableStopwatch.SetDelay(givenValue, true, true);

        while (disableStopwatch.IsRunning)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    } // END DelayedDisable()
} // END class
