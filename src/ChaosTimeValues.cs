/*
 * Per-timer state held as values in ChaosStopwatch.entries. Because it is a class, the stopwatch
 * changes its fields in place through the dictionary without storing it back.
 */
using UnityEngine;

public class ChaosTimeValues
{
    public bool paused = false;

    public float pauseTime = 0;
    public float endTime;

    public bool useInterval;
    /// <summary>
    /// The original duration, which GetTimePercentage uses for plain timers.
    /// </summary>
    public float timeVal;
    public float intervalTime;

    public int intervalsRemaining;
    public int charges;

    public ChaosTimeValues(float newTimeVal, float newEndTime, bool newUseInterval = false, float newIntervalTime = 0, int totalIntervals = 0, int startingCharges = 0)
    {
        paused = false;
        pauseTime = 0;

        timeVal = newTimeVal;
        endTime = newEndTime;

        useInterval = newUseInterval;

        intervalTime = newIntervalTime;
        intervalsRemaining = totalIntervals;
        charges = startingCharges;
    }
}
