/*
 * Keeps a global table of timers keyed by int IDs, all measured against one clock that Update
 * advances and uses to retire finished entries. A plain timer is done once its entry disappears,
 * and Check reports exactly that. An interval timer moves its end time forward by intervalTime
 * each time it elapses, trading one remaining interval for one charge, and callers take charges
 * through CheckInterval. InitStopwatch must run before anything else. GetSimDeltaTime separately
 * spreads the time between updates into smoothed steps.
 */
using System.Collections.Generic;


public static class ChaosStopwatch
{
    /// <summary>
    /// Clock value from the last Update; every endTime is an absolute time on this clock.
    /// </summary>
    static float currentTime = 0;
    public static Dictionary<int, ChaosTimeValues> entries;

    static int currentIndex = 0; //used as the id for stopwatches
    static int modValue; //16 bits
    /// <summary>
    /// Grace period in seconds, past an entry's end time, after which a paused entry or a spent
    /// interval entry still holding charges is dropped.
    /// </summary>
    static float maxTime; //used for removal of paused entries

    /// <summary>
    /// Keys are gathered during the enumeration and removed afterwards, because a Dictionary cannot
    /// be changed while foreach walks it.
    /// </summary>
    static List<int> removalList;
    static int removalCount;

    static float simDeltaTime;
    /// <summary>
    /// Elapsed time not yet handed out as a step by GetSimDeltaTime.
    /// </summary>
    static float upkeepVal = 0;
    static float calcDiffThreshold;
    const float minDiffVal = .05f;

    const float maxSpeedVal = 1.15f;

    static float tenFrameAvgVal;
    static float tempRemainingTime;

    /// <summary>
    /// Until this runs, entries and removalList are null. Calling it again discards every live
    /// timer and restarts IDs.
    /// </summary>
    public static void InitStopwatch()
    {
        entries = new Dictionary<int, ChaosTimeValues>();
        removalList = new List<int>();

        currentIndex = 0;

        modValue = 0xFFFF;
        currentTime = 0;
        maxTime = 300;

        upkeepVal = 0;
        calcDiffThreshold = minDiffVal;
        tenFrameAvgVal = minDiffVal;
    }

    /// <summary>
    /// The gap is measured against currentTime as last set by Update. Example from the initial
    /// state with a 0.2 s gap: 0.2 is above the 0.05 threshold, so the step is 0.05 * 1.15 = 0.0575
    /// and 0.1425 is carried over. The average becomes 0.045 + 0.00575 = 0.05075, so the next
    /// threshold is about 0.152. A step never exceeds the time owed, and the threshold never drops
    /// below 0.05.
    /// </summary>
    public static float GetSimDeltaTime(float curTime)
    {
        upkeepVal += (curTime - currentTime);
        simDeltaTime = (upkeepVal < calcDiffThreshold) ? (upkeepVal) : (calcDiffThreshold * maxSpeedVal);
        simDeltaTime = (simDeltaTime > upkeepVal) ? (upkeepVal) : (simDeltaTime);
        upkeepVal -= simDeltaTime;

        tenFrameAvgVal = (tenFrameAvgVal * .9f) + (simDeltaTime * .1f);
        calcDiffThreshold = 3f * tenFrameAvgVal;
        calcDiffThreshold = (calcDiffThreshold < minDiffVal) ? (minDiffVal) : (calcDiffThreshold);

        return simDeltaTime;
    }

    public static void Update(float curTime)
    {
        currentTime = curTime;

        foreach (KeyValuePair<int, ChaosTimeValues> kvp in entries)
        {
            if (kvp.Value.paused)
            {
                // A paused entry keeps its old endTime, so it is dropped 300 s after it was due to
                // finish, not 300 s after it was paused.
                if (kvp.Value.endTime + maxTime < currentTime)
                {
                    removalList.Add(kvp.Key);
                }
                continue;
            }

            if (kvp.Value.useInterval)
            {
                if (kvp.Value.intervalsRemaining > 0)
                {
                    // Only one interval is credited per call, so when a gap spans several
                    // intervals, the extra charges arrive over the following calls.
                    if (kvp.Value.endTime <= currentTime)
                    {
                        kvp.Value.endTime += kvp.Value.intervalTime;
                        kvp.Value.intervalsRemaining--;
                        kvp.Value.charges++;
                    }
                }
                else if (kvp.Value.charges <= 0 || kvp.Value.endTime + maxTime < currentTime)
                {
                    removalList.Add(kvp.Key);
                }
            }
            else
            {
                if (kvp.Value.endTime <= currentTime)
                {
                    removalList.Add(kvp.Key);
                }
            }
        }

        removalCount = removalList.Count;
        for (int i = 0; i < removalCount; i++)
        {
            entries.Remove(removalList[0]); //[0] rather than [i] because elements of the list are removed immediately
            removalList.RemoveAt(0);
        }
    }

    public static float GetRemainingTime(int entryID)
    {
        if (entries.ContainsKey(entryID))
        {
            // A paused entry reports the time frozen at Pause. A running one goes negative once
            // its end passes and it has not yet been removed.
            return entries[entryID].paused ? entries[entryID].pauseTime : entries[entryID].endTime - currentTime;
        }

        return 0;
    }

    public static float GetTimePercentage(int entryID)
    {
        if (entries.ContainsKey(entryID))
        {
            if (entries[entryID].useInterval)
            {
                if (entries[entryID].intervalTime > 0)
                {
                    tempRemainingTime = GetRemainingTime(entryID);

                    // Example: intervalTime 4 with 1 s left gives 0.75. A first delay longer than
                    // intervalTime reads 0 until it falls within one interval.
                    return (tempRemainingTime <= entries[entryID].intervalTime) ? (1 - ((tempRemainingTime) / (entries[entryID].intervalTime))) : 0f;
                }
            }
            else
            {
                if (entries[entryID].timeVal > 0)
                {
                    // Example: a 10 s timer with 2.5 s left gives 0.75. A missing entry or a zero
                    // duration reads 1.
                    return 1 - ((GetRemainingTime(entryID)) / entries[entryID].timeVal);
                }
            }
        }

        return 1;
    }

    public static int GetRemainingCharges(int entryID)
    {
        return entries.ContainsKey(entryID) ? entries[entryID].charges : 0;
    }

    public static int GetRemainingIntervals(int entryID)
    {
        // Counts charges ready to take plus intervals still to elapse.
        return entries.ContainsKey(entryID) ? entries[entryID].charges + entries[entryID].intervalsRemaining : 0;
    }

    public static int Begin(out int stopwatchID, float timeValue, bool useInterval = false, float intervalTime = 0, int totalIntervals = 0, int startingCharges = 0)
    {
        stopwatchID = Begin(timeValue, useInterval, intervalTime, totalIntervals, startingCharges);

        return stopwatchID;
    }

    public static int Begin(float timeValue, bool useInterval = false, float intervalTime = 0, int totalIntervals = 0, int startingCharges = 0)
    {
        currentIndex++;
        // IDs run from 1 to 65535, then 0, and then repeat; a repeated ID overwrites any entry
        // still stored under it.
        currentIndex &= modValue; //equivalent to %= operation for 2^x value

        if (useInterval)
        {
            if (timeValue <= 0)
            {
                // A start delay of zero or less counts the first interval as already elapsed. For
                // example, 3 intervals and 0 charges become 2 intervals and 1 charge, with the
                // next charge due one intervalTime from now.
                entries[currentIndex] = new ChaosTimeValues(timeValue, (currentTime + intervalTime), useInterval, intervalTime, totalIntervals - 1, startingCharges + 1);
            }
            else
            {
                // Otherwise the first charge is due after timeValue, and each later one every
                // intervalTime.
                entries[currentIndex] = new ChaosTimeValues(timeValue, (timeValue + currentTime), useInterval, intervalTime, totalIntervals, startingCharges);
            }
        }
        else
        {
            entries[currentIndex] = new ChaosTimeValues(timeValue, (timeValue + currentTime));
        }

        return currentIndex;
    }

    public static bool Check(int entryID)
    {
        // Also true for an ID that was never begun, such as -1.
        return !entries.ContainsKey(entryID); //the entries disappear when they are done
    }

    public static StopwatchState CheckInterval(int entryID, bool getCharge = true)
    {
        if (entries.ContainsKey(entryID))
        {
            // With getCharge set, each call takes one charge and reports Ready. Running means work
            // is still held or pending, and Done covers a missing entry or one with no charges or
            // intervals left.
            if (getCharge && entries[entryID].charges > 0)
            {
                entries[entryID].charges--;
                return StopwatchState.Ready;
            }
            else if (entries[entryID].charges > 0 || entries[entryID].intervalsRemaining > 0)
            {
                return StopwatchState.Running;
            }
        }

        return StopwatchState.Done;
    }

    public static bool IntervalIsActive(int entryID)
    {
        return entries.ContainsKey(entryID) && (entries[entryID].charges > 0 || entries[entryID].intervalsRemaining > 0);
    }

    public static void AddToRemaingTime(int entryID, float additionalTimeValue, bool updateIntervalTime = false)
    {
        if (entries.ContainsKey(entryID))
        {
            entries[entryID].endTime += additionalTimeValue;
            if (updateIntervalTime && entries[entryID].useInterval)
            {
                entries[entryID].intervalTime += additionalTimeValue;
            }
        }
        else if (!updateIntervalTime)
        {
            entries[entryID] = new ChaosTimeValues(additionalTimeValue, (currentTime + additionalTimeValue));
        }
    }
    public static void Refresh(int entryID, float timeValue)
    {
        if (entries.ContainsKey(entryID))
        {
            // Interval entries get one intervalTime on top, so the next charge is due timeValue +
            // intervalTime from now.
            entries[entryID].endTime = currentTime + timeValue + (entries[entryID].useInterval ? entries[entryID].intervalTime : 0);
        }
        else
        {
            entries[entryID] = new ChaosTimeValues(timeValue, (currentTime + timeValue));
        }
    }

    public static void RefreshIntervals(int entryID, int newIntervalsRemaining)
    {
        if (entries.ContainsKey(entryID) && entries[entryID].useInterval)
        {
            // Sets the total of held charges plus future intervals: asking for 5 with 2 charges
            // held leaves 3 intervals.
            entries[entryID].intervalsRemaining = newIntervalsRemaining - entries[entryID].charges;
        }
    }

    public static void IncrementRemainingIntervals(int entryID, int incrementCount = 0)
    {
        if (entries.ContainsKey(entryID) && entries[entryID].useInterval)
        {
            // A count of zero or less adds one interval.
            entries[entryID].intervalsRemaining += ((incrementCount > 0) ? incrementCount : 1);
        }
    }

    public static void ReduceTimeRemaining(int entryID, float timeReduction)
    {
        if (entries.ContainsKey(entryID))
        {
            entries[entryID].endTime -= timeReduction;
        }
    }

    public static void SetIntervalTime(int entryID, float newIntervalTime)
    {
        if (entries.ContainsKey(entryID) && entries[entryID].useInterval)
        {
            entries[entryID].intervalTime = newIntervalTime;
        }
    }

    public static void Pause(int entryID)
    {
        if (entries.ContainsKey(entryID))
        {
            if (!entries[entryID].paused)
            {
                entries[entryID].paused = true;
                // The remaining time is stored so that Resume can rebuild endTime from the clock
                // at that moment. While paused, Update skips the interval and end checks.
                entries[entryID].pauseTime = entries[entryID].endTime - currentTime;
            }
        }
    }

    public static void Resume(int entryID)
    {
        if (entries.ContainsKey(entryID))
        {
            if (entries[entryID].paused)
            {
                entries[entryID].paused = false;
                entries[entryID].endTime = currentTime + entries[entryID].pauseTime;
            }
        }
    }

    public static void Stop(int entryID)
    {
        entries.Remove(entryID); //removing the key from the dictionary "clears" the slot and finishes the stopwatch
    }
}
