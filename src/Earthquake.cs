/*
 * Short earthquake hit: its attack collider is disabled once 0.2 s have passed, and the object
 * destroys itself after 1 s.
 */
using UnityEngine;

public class Earthquake : MonoBehaviour {

    // Variables
    private float selfDestructTimer = 1f;
    private float attackDuration = 0.2f;

    // Private variables
    private int selfDestructStopwatchID, attackStopwatchID;

    // References
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public ParticleSystem rockEmitter;

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        rockEmitter = transform.Find("RockEmitter").GetComponent<ParticleSystem>();
        // Both stopwatches start in Awake, so timing counts from instantiation.
        selfDestructStopwatchID = ChaosStopwatch.Begin(selfDestructTimer);
        attackStopwatchID = ChaosStopwatch.Begin(attackDuration);
    }

    // Update is called once per frame
    private void Update () {
        if (ChaosStopwatch.Check(attackStopwatchID)) attack.collider.enabled = false;
        if (ChaosStopwatch.Check(selfDestructStopwatchID)) Destroy(gameObject);
    }
}
