/*
 * Wraps one ChaosStopwatch entry behind an object that keeps its ID and delay, so callers can
 * start, stop, pause and refresh it without handling IDs. Its state changes only as
 * ChaosStopwatch.Update advances the clock.
 */
using UnityEngine;

public class ChaosQuickStopwatch
{
    int cswID = -1;
    float cswDelay;


    public ChaosQuickStopwatch(float newDelay = 1)
    {
        cswID = -1;
        cswDelay = newDelay;
    }

    public int ID => cswID;
    public float Delay => cswDelay;

    public void SetDelay(float newDelay, bool stopCurrent = false, bool autoStart = false)
    {
        cswDelay = newDelay;
        if (stopCurrent)
        {
            // With both flags set, the current entry stops and a new one starts with the new
            // delay.
            IsRunning = false;
        }
        if (autoStart)
        {
            IsRunning = true;
        }
    }

    public float TimePercentage => ChaosStopwatch.GetTimePercentage(cswID);
    public bool IsRunning
    {
        get { return !ChaosStopwatch.Check(cswID); }
        set
        {
            if (value)
            {
                // Each assignment of true begins a new entry and replaces the stored ID. Any entry
                // under the old ID is left to expire on its own.
                cswID = ChaosStopwatch.Begin(cswDelay);
            }
            else
            {
                ChaosStopwatch.Stop(cswID);
            }
        }
    }
    public bool IsPaused
    {
        set
        {
            if (value)
            {
                ChaosStopwatch.Pause(cswID);
            }
            else
            {
                ChaosStopwatch.Resume(cswID);
            }
        }
    }

    public void Refresh()
    {
        ChaosStopwatch.Refresh(cswID, cswDelay);
    }
}
