/*
 * Moves a floor spike through Disabled, Primed and Activated states on stopwatch timers, with an
 * animation for each and an attack from its AttackBox child. Auto mode cycles on its own. In
 * Trigger mode, a disabled spike primes only when a floor contact enters. In Static mode, an
 * activated spike stays up and a disabled one stays down.
 */
using UnityEngine;

public class FloorSpike : MonoBehaviour
{
    private Attack attack;
    private Animator anim;
    private SortSpriteLayer spriteSorter;

    public FloorSpikeState currentState;
    public FloorSpikeMode mode;

    public float disabledDuration;
    public float primeDuration;
    public float activeDuration;
    public float startTime;

    int disabledStopwatchID = -1;
    int primeStopwatchID = -1;
    int activeStopwatchID = -1;

    public void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        spriteSorter = GetComponent<SortSpriteLayer>();

        anim = GetComponent<Animator>();
    }

    void Start()
    {
        // Static spikes use the FloorSpikeStatic skill data and all others use FloorSpike. The
        // Inspector's starting state then runs its entry method so that its timer exists.
        attack.atkInfo = attack.GenerateAttackInfo(StatManager.GetSkillData(Enemy.globalEnemySkillCategory, mode == FloorSpikeMode.Static ? "FloorSpikeStatic" : "FloorSpike"), 1, false);

        switch (currentState)
        {
            case FloorSpikeState.Activated:
                Activate();
                break;
            case FloorSpikeState.Disabled:
                // startTime lengthens only the first disabled wait. For example, disabledDuration
                // 2 with startTime 1 makes an Auto spike prime after 3 seconds, so spikes with
                // different startTime values run offset.
                Disable(startTime);
                break;
            case FloorSpikeState.Primed:
                Prime();
                break;
        }
    }

    public void Update()
    {
        switch (currentState)
        {
            case FloorSpikeState.Primed:
                if (ChaosStopwatch.Check(primeStopwatchID))
                {
                    Activate();
                    return;
                }
                break;
            case FloorSpikeState.Activated:
                if (mode != FloorSpikeMode.Static)
                {
                    if (ChaosStopwatch.Check(activeStopwatchID))
                    {
                        Disable();
                        return;
                    }
                }
                break;
            case FloorSpikeState.Disabled:
                if (mode == FloorSpikeMode.Auto)
                {
                    if (ChaosStopwatch.Check(disabledStopwatchID))
                    {
                        Prime();
                        return;
                    }
                }
                break;
        }
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (currentState != FloorSpikeState.Disabled) return;
        if (mode == FloorSpikeMode.Static || mode == FloorSpikeMode.Auto) return;
        // Only objects named exactly AllyFloorContact or EnemyFloorContact trigger priming.
        if (col.gameObject.name != "AllyFloorContact" && col.gameObject.name != "EnemyFloorContact") return;

        Prime();
    }

    public void Prime()
    {
        primeStopwatchID = ChaosStopwatch.Begin(primeDuration, false);

        // The sprite sorter runs only while the spikes are up.
        spriteSorter.enabled = false;
        currentState = FloorSpikeState.Primed;

        anim.Play("Activating");

        SoundManager.PlayAudioWithDistance("Switch", transform.position);
    }

    public void Activate()
    {
        spriteSorter.enabled = true;
        activeStopwatchID = ChaosStopwatch.Begin(activeDuration, false);
        currentState = FloorSpikeState.Activated;
        
        anim.Play("Activated");

        SoundManager.PlayAudioWithDistance("FloorSpike", transform.position);
    }

    public void Disable(float additionalTime = 0)
    {
        spriteSorter.enabled = false;
        disabledStopwatchID = ChaosStopwatch.Begin(disabledDuration + additionalTime, false);
        currentState = FloorSpikeState.Disabled;

        anim.Play("Idle");
    }

    public enum FloorSpikeState
    {
        Disabled,
        Primed,
        Activated,
    }

    public enum FloorSpikeMode
    {
        Trigger,
        Static,
        Auto
    }
}
