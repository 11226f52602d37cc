/*
 * Runs a swirling ice skill that strikes in short pulses and then freezes into one larger blast. A
 * ChaosStopwatch interval timer drives the swirl. FixedUpdate switches the collider off every step
 * and back on only when the timer reports Ready, so each pulse is a single physics step of
 * contact. When the timer reports Done, the Freeze animation plays and a 0.2 s timer starts. When
 * that timer expires, the attack level rises, the collider radius grows to 1.5 and is enabled, and
 * destruction is queued for Update.
 */
using Rewired;
using UnityEngine;

public class AquaFrost : MonoBehaviour
{
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/AquaFrost.prefab")); }
    }

    private static GameObject prefab;

    private int numberOfHits = 5;
    private float hitInterval = 0.15f;
    private float explosionDelay = 0.2f;

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public int hitCounter;
    private int intervalStopwatchID;
    private int explosionStopwatchID;

    [HideInInspector]
    public bool isSwirling;
    [HideInInspector]
    public bool exploded;
    private bool queueDestroy;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        isSwirling = true;
        exploded = false;
        queueDestroy = false;
        hitCounter = 0;
    }

    private void Start()
    {
        anim.Play("Swirl");
        intervalStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, numberOfHits);
    }

    private void Update()
    {
        if (queueDestroy)
        {
            Destroy(gameObject);
        }
    }

    private void FixedUpdate()
    {
        attack.collider.enabled = false;
        if (isSwirling)
        {
            switch (ChaosStopwatch.CheckInterval(intervalStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    attack.collider.enabled = true;
                    // Counts the pulses delivered so far, one per Ready step.
                    hitCounter++;
                    break;
                case StopwatchState.Done:
                    anim.Play("Freeze");
                    isSwirling = false;
                    explosionStopwatchID = ChaosStopwatch.Begin(explosionDelay);
                    break;
            }
            return;
        }

        if (!exploded)
        {
            if (ChaosStopwatch.Check(explosionStopwatchID))
            {
                exploded = true;
                attack.ChangeAttackInfoLevel(2);
                (attack.collider as CircleCollider2D).radius = 1.5f;
                attack.collider.enabled = true;
                PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(100, transform.position);
                CameraController.ShakeCamera(1);
                // Deferring Destroy to Update leaves the enlarged collider enabled for the physics
                // step that follows this FixedUpdate.
                queueDestroy = true;
            }
        }
    }
}
