/*
 * Enables the explosion's attack collider and shakes the camera on Start. After 0.125 s, Update
 * disables the collider and schedules the object's destruction one second later.
 */
using UnityEngine;

public class ChaosExplosion : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab => 
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosExplosion.prefab"));

    #region Attributes
    public Attack attack;
    public Collider2D attackCol;
    int atkStopwatchID;
    bool resetQueued;
    #endregion

    // Start is called before the first frame update
    void Start() {
        attackCol.enabled = true;
        atkStopwatchID = ChaosStopwatch.Begin(0.125f);
        CameraController.ShakeCamera(0.35f, false);
    }

    // Update is called once per frame
    void Update() {
        // resetQueued stops the timer from being checked again during the second before
        // destruction.
        if (resetQueued) return;

        if (ChaosStopwatch.Check(atkStopwatchID)) {
            attackCol.enabled = false;
            Reset();
        }
    }

    #region Deactivation and Cleanup
    void Reset() {
        // Guards against queuing the delayed destroy twice.
        if (resetQueued) return;
        resetQueued = true;

        if (gameObject != null) {
            Destroy(gameObject, 1f);
        }
    }
    #endregion
}
