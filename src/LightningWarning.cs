/*
 * A warning effect drawn along the line between two points. Init sets its rotation, centre, shape
 * radius and emission rate, and starts a lifetime stopwatch. When that stopwatch expires, Update
 * stops the particles and starts a reset stopwatch; once that one ends, the object is deactivated
 * if pooled or destroyed otherwise. Init writes to modules cached in Awake, so it must run after
 * Awake.
 */
using UnityEngine;

public class LightningWarning: MonoBehaviour {
    private static GameObject prefab = null;
    public static GameObject Prefab {
        get {
            if(prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/LightningWarning.prefab");
            }
            return(prefab);
        }
    }

    public bool isPoolItem;

    public ParticleSystem ionPartSys;
    /// <summary>
    /// These module structs write through to ionPartSys, so setting their properties in Init
    /// changes the live particle system.
    /// </summary>
    private ParticleSystem.ShapeModule ionShapeMod;
    private ParticleSystem.EmissionModule ionEmitMod;

    private Vector2 diffVector;
    private float diffDistance;

    private bool resetQueued;
    private int lifeStopwatchID = -1;
    private ChaosQuickStopwatch resetStopwatch = new ChaosQuickStopwatch(1f);

    public void Init(Vector2 givenStart, Vector2 givenEnd, float givenDuration) {
        // Example: start (0,0) and end (4,0) give distance 4, centre (2,0), radius 2 and 200
        // particles over time.
        diffVector = givenEnd - givenStart;
        diffDistance = diffVector.magnitude;
        // Rotation
        transform.localEulerAngles = Globals.GetRotationVector(diffVector.normalized);
        // Position
        ionPartSys.transform.position = (givenStart + givenEnd) * 0.5f;
        // Shape
        ionShapeMod.radius = diffDistance * 0.5f;
        // Emission
        ionEmitMod.rateOverTime = diffDistance * 50f;

        lifeStopwatchID = ChaosStopwatch.Begin(givenDuration);

        resetQueued = false;

        if(isPoolItem) {
            // A pooled warning is switched back on here, matching the deactivation in Reset.
            gameObject.SetActive(true);
        }
    }

    private void Awake() {
        ionShapeMod = ionPartSys.shape;
        ionEmitMod = ionPartSys.emission;
    }

    private void Update() {
        // The reset delay runs after the particles stop, so those already emitted can fade before
        // the object is removed.
        if(resetQueued) {
            if(!resetStopwatch.IsRunning) {
                Reset();
            }
        } else if(ChaosStopwatch.Check(lifeStopwatchID)) {
            resetQueued = true;
            resetStopwatch.IsRunning = true;
            ionPartSys.Stop();
        }
    }

    /// <summary>
    /// Pooled warnings are only deactivated so Init can reuse them; others are destroyed.
    /// </summary>
    public void Reset() {
        if(isPoolItem) {
            gameObject.SetActive(false);
        } else {
            Destroy(gameObject);
        }
    }
}
