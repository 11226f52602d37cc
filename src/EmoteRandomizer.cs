/*
 * Spawns random emotes above this object's children on six independent timers. Each Update polls
 * every timer, and any timer that is not running emits emotePerInterval emotes at a random child
 * and then gets a new random delay.
 */
using Chaos;
using Chaos.ArrayExtensions;
using UnityEngine;

public class EmoteRandomizer : MonoBehaviour
{
    /// <summary>
    /// Six timers let several emotes overlap. Awake starts them in pairs at 0.1, 0.2 and 0.4, so
    /// they begin out of step.
    /// </summary>
    private ChaosQuickStopwatch emoteTimer0;
    private ChaosQuickStopwatch emoteTimer1;
    private ChaosQuickStopwatch emoteTimer2;
    private ChaosQuickStopwatch emoteTimer3;
    private ChaosQuickStopwatch emoteTimer4;
    private ChaosQuickStopwatch emoteTimer5;
    private int emotePerInterval = 1;
    private Vector3 emoteOffset = new Vector3(0f, 2.25f, 0f);
    private EmoteType[] validEmotes = new EmoteType[]
    {
        EmoteType.Alert,
        EmoteType.AwwYis,
        EmoteType.Laugh,
        EmoteType.Hum,
        EmoteType.OMG,
        EmoteType.Woo,
        EmoteType.Heart
    };

    private void Awake()
    {
        emoteTimer0 = new ChaosQuickStopwatch(0.1f);
        emoteTimer1 = new ChaosQuickStopwatch(0.1f);
        emoteTimer2 = new ChaosQuickStopwatch(0.2f);
        emoteTimer3 = new ChaosQuickStopwatch(0.2f);
        emoteTimer4 = new ChaosQuickStopwatch(0.4f);
        emoteTimer5 = new ChaosQuickStopwatch(0.4f);
    }

    private void Update()
    {
        HandleTimer(emoteTimer0);
        HandleTimer(emoteTimer1);
        HandleTimer(emoteTimer2);
        HandleTimer(emoteTimer3);
        HandleTimer(emoteTimer4);
        HandleTimer(emoteTimer5);
    }

    private void HandleTimer(ChaosQuickStopwatch timer)
    {
        if (timer.IsRunning)
        {
            return;
        }
        
        for (int i = 0; i < emotePerInterval; ++i)
        {
            // Random.Range with int arguments excludes its maximum, so the index covers children 0
            // to childCount - 1. emoteOffset lifts the emote 2.25 units above the chosen child.
            PoolManager.GetPoolItem<EmoteEmitter>().Emit(validEmotes.GetRandomValue(), 1,
                position: transform.GetChild(Random.Range(0, transform.childCount)).position + emoteOffset);
        }
        // Each new delay is a random float from 0.35 to 0.75, so the timers do not stay in step
        // after the first round.
        timer.SetDelay(Random.Range(0.35f, 0.75f), false, true);
    }
}
