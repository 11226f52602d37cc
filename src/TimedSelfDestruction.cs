/*
 * Destroys its game object once the stopwatch begun in Awake with lifeTime reports done, polling
 * it every frame.
 */
using UnityEngine;

public class TimedSelfDestruction : MonoBehaviour
{
    private int lifeTimeStopwatchID;
    /// <summary>
    /// Read only in Awake, so changing it later leaves the destruction time unchanged.
    /// </summary>
    public float lifeTime = 1;

    private void Awake()
    {
        lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
	}

    private void Update()
    {
        CheckLifeTime();
    }

    private void CheckLifeTime()
    {
        if(ChaosStopwatch.Check(lifeTimeStopwatchID)) { Destroy(gameObject); }
    }
}
