/*
 * Runs a timed slashing area attack in two phases, tracked by atkStarted and atkCompleted. Start
 * begins a one-shot delay stopwatch and emits a wind twirl effect. When the delay ends,
 * FixedUpdate starts the three particle systems and an interval stopwatch built from
 * attackInterval and attackCount. Each Ready tick turns the attack collider on and plays dust and
 * sound. Done shuts everything down and destroys the object.
 */
using UnityEngine;
using UnityEngine.Events;
using Chaos;

public class SlicingBarrageField : MonoBehaviour {
    private static GameObject prefab;
    /// <summary>
    /// Loads the prefab from the bundle on first access and caches it in a static field that every
    /// instance shares.
    /// </summary>
    public static GameObject Prefab {
        get { if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SlicingBarrageField.prefab");
            }
            return prefab;
        }
    }
    public Attack attack;
    public Collider2D atkCollider;
    public ParticleSystem frontPartSys, frontPartSys2; //Front particle systems.
    public ParticleSystem backPartSys; //Back particle system.
    public float attackDelay = 0.0625f;
    public int attackCount = 5;
    public float attackInterval = 0.125f;

    /// <summary>
    /// Reused: it first holds the delay stopwatch from Start, then the interval stopwatch begun
    /// when phase 1 ends.
    /// </summary>
    private int atkStopwatchID; //ChaosStopwatch ID for initial attack.
    private bool atkStarted;
    private bool atkCompleted;

    void Start() {
        atkStopwatchID = ChaosStopwatch.Begin(attackDelay); //Begin stopwatch.
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, transform.position); //Emit wind twirl effect as well.
    }

    void FixedUpdate() {
        if (!atkCompleted) {
            if (!atkStarted) { //Phase 1 - First attack.
                if (ChaosStopwatch.Check(atkStopwatchID)) { //If stopwatch completed, start swarm attack.
                    atkStarted = true;
                    atkStopwatchID = ChaosStopwatch.Begin(0f, true, attackInterval, attackCount); //Begin Interval stopwatch.
                    frontPartSys.Play();
                    frontPartSys2.Play();
                    backPartSys.Play();
                }
            } else { //Phase 2 - Interval attack.
                StopwatchState state = ChaosStopwatch.CheckInterval(atkStopwatchID, true);
                switch (state) {
                    case StopwatchState.Running:
                        // Between ticks the collider is off, so hits can register only while a
                        // Ready tick has just enabled it.
                        atkCollider.enabled = false;
                        break;
                    case StopwatchState.Ready:
                        atkCollider.enabled = true;
                        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, emitPosition: transform.position);
                        SoundManager.PlayWithDistAndSPR("MetalSlash", transform.position, 1f); //Play an audio!
                        break;
                    case StopwatchState.Done: //Attack is completed
                        atkCompleted = true;
                        atkCollider.enabled = false;
                        frontPartSys.Stop();
                        frontPartSys2.Stop();
                        backPartSys.Stop();
                        // Also stops any other particle system on this object or its children,
                        // beyond the three fields above.
                        foreach (var item in GetComponentsInChildren<ParticleSystem>()) {
                            item.Stop();
                        }
                        GetComponent<Animator>().Play("Hidden", -1, 0f);
                        // The 0.5 s delay lets the stopped particles and the Hidden animation play
                        // out, while atkCompleted keeps FixedUpdate from doing anything further.
                        Destroy(gameObject, 0.5f);
                        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, transform.position); //Emit wind twirl effect as well.
                        break;
                }
            }
        }
    }

}
