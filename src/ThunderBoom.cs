/*
 * Plays a one-shot lightning impact at the spawn point. Start fires the hit particles, a blast
 * placed at atkVector's offset and rotated to its direction, the clap sound and a camera shake.
 * FixedUpdate then destroys the object once the stopwatch begun in Start reports done.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThunderBoom : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderBoom.prefab"));
        }
    }

    public Attack attack;
    public Collider2D atkCollider;
    public Vector2 atkVector;

    private Vector2 currentPos;

    private int atkStopwatchID;
    private bool atkCompleted;

    void Start()
    {
        atkStopwatchID = ChaosStopwatch.Begin(0.25f, false);

        currentPos = transform.position;

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, currentPos);

        PoolManager.GetPoolItem<LightningBlastEffect>().Play(currentPos + atkVector, Globals.GetRotationVector(atkVector));

        SoundManager.PlayWithDistAndSPR("ThunderClap", transform.position, 1.1f);
        CameraController.ShakeCamera(0.25f);
    }

    void FixedUpdate()
    {
        // atkCompleted keeps FixedUpdate from calling Destroy again before Unity removes the
        // object at the end of the frame.
        if (atkCompleted || !ChaosStopwatch.Check(atkStopwatchID))
        {
            return;
        }

        atkCompleted = true;
        Destroy(gameObject);
    }
}
