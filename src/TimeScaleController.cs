using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeScaleController : MonoBehaviour
{
    private static float CurrentTimeScale
    {
        get { return Time.timeScale; }
        // fixedDeltaTime follows the scale so physics steps per real second stay fixed. At 1 it is
        // .01, which is 100 steps per second; at .5 it is .005; at 0 it is 0.
        set { Time.timeScale = value; Time.fixedDeltaTime = value * 0.01f; }
    }

    public static bool paused = false;
    public static int framesToSkip;
    public static float realTimeDelay;
    public static float baseRealTimeDelay; //Will make it easier to determine which % of the lifetime has passed for each lerp step

    /// <summary>
    /// These defaults are replaced in Awake by the first instance's engine values.
    /// </summary>
    private static float originalTimeScale = 1f, originalFixedDeltaTime = .01f, timeScaleAtPause = 1f;
    public static float timeScaleIncrement = .1f;

    public static bool delayInProgress;
    private static bool easeOut;
    private void Awake()
    {
        // Only the first instance records the original values; later duplicates destroy their
        // whole GameObject.
        if (instance == null) //Set instance
        {
            instance = this;
            originalTimeScale = Time.timeScale;
            originalFixedDeltaTime = Time.fixedDeltaTime;
        }
        else if (instance != this) { Destroy(this.gameObject); return; }

        delayInProgress = false;
        //Keep alive
        DontDestroyOnLoad(this.gameObject);
    }

    public static void Pause(bool status)
    {
        // Calling Pause(true) while already paused saves 0 as the scale to return to.
        paused = status;
        SoundManager.TogglePause(paused);
        //Freeze the timescale while paused
        if (paused) { timeScaleAtPause = CurrentTimeScale; CurrentTimeScale = 0; }
        //keep previous state at current if a delay is already in progress
        else { CurrentTimeScale = delayInProgress ? timeScaleAtPause : originalTimeScale; }
    }

    //Instance
    private static TimeScaleController instance;

    //PRIVATE FUNCTION
    //Behaves the same as other coroutines, but affects the global timeScale value
    private static IEnumerator TimeScaleDelayOverRealTime(float realTime, float targetTimeScale, bool ignoreAllPreviousDelays)
    {
        if (ignoreAllPreviousDelays)
        {
            //Force timeScale to be at or below the target no matter what
            CurrentTimeScale = targetTimeScale;
            //Allow this time scale delay to "take over as the latest controller" on how long it'll take until it reaches base speed -- particularly useful for effects that deal with hitting, but need to take into account slowmo effects
            realTimeDelay = realTime;
            baseRealTimeDelay = realTimeDelay;
        }
        else
        {
            // Without an override, the scale can only drop and never rises toward the new target.
            if (targetTimeScale < CurrentTimeScale) { CurrentTimeScale = targetTimeScale; } //Dont raise timeScale above intended level

            if (realTimeDelay < realTime) //Don't shorten delay if interupted by calls demanding lesser delay
            {
                // The delay is extended by adding, not replacing. With .1 s left, a call for .3 s
                // makes it .4 s. With .5 s left, a call for .3 s changes nothing.
                realTimeDelay += realTime;
                baseRealTimeDelay = realTimeDelay;
            }
        }

        // Later calls only adjust the shared timer. The running loop keeps easing toward its own
        // first targetTimeScale.
        if (delayInProgress) { yield break; } //Ensure only one delay can occur at a time for this portion (other ways to modify delay/timeScale may still cause overlap)

        delayInProgress = true;
        while (realTimeDelay > 0 && CurrentTimeScale < originalTimeScale)
        {
            //Dont decrease delay if we're paused (delay REMAINING should be the same after the pause is over)

            if (!paused)
            {
                //Have the ability to disable ease out alteration for full 'pause' effects
                if (easeOut)
                {
                    //Adjust timeScale as we go through the lerp
                    float lerpVal = Mathf.Pow((realTimeDelay / baseRealTimeDelay), .5f); //Square root of the remaining share of the delay
                    CurrentTimeScale = Mathf.Lerp(originalTimeScale, targetTimeScale, lerpVal);
                }

                // Unscaled time makes the countdown run in real seconds even while the scale is
                // near 0.
                realTimeDelay -= Time.unscaledDeltaTime;
            }
            yield return null;
        }
        delayInProgress = false;
        CurrentTimeScale = originalTimeScale;
    }
    public static void StopTimeScaleDelay(){ if (instance != null) { instance.StopAllCoroutines(); } realTimeDelay = 0; CurrentTimeScale = originalTimeScale; delayInProgress = false; }

    //PUBLIC VERSIONS
    public static void SetTimeScaleDelayOverRealTime(float realTime, float timeScale = .01f, bool useEaseOut = true, bool ignoreAllPrevDelays = false)
    {
        easeOut = useEaseOut;
        // This needs a live instance whose Awake has run; otherwise instance is null here.
        instance.StartCoroutine(TimeScaleDelayOverRealTime(realTime, timeScale, ignoreAllPrevDelays));
    }

    public static void StandardFreezeIntoEaseOutTimeScale()
    {
        StopTimeScaleDelay();
        instance.StartCoroutine(FreezeEaseOut());
    }
    public static void FreezeForFrames(int frames = 1, bool ignoreAllPrevious = false)
    {
        StopTimeScaleDelay();
        // .01666 s is 1/60 s, so frames = 3 freezes the game for about .05 s of real time.
        SetTimeScaleDelayOverRealTime(.01666f * frames, 0, false, ignoreAllPrevious);
    }

    private static IEnumerator FreezeEaseOut()
    {
        CameraController.ShakeCamera(1f, false);
        // The first stage holds .01 flat for .35 s, because ease out is off. The second stage
        // starts only after it finishes.
        SetTimeScaleDelayOverRealTime(.35f, .01f, useEaseOut: false, ignoreAllPrevDelays: true); //Quick hit that will universalize preceding effects
        while (delayInProgress) { yield return null;};
        SetTimeScaleDelayOverRealTime(.5f, .01f, ignoreAllPrevDelays: true); //Slower "ease out" from full time stop
    }
}
