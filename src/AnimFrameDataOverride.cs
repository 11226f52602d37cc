using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Retimes an animation by giving each section a new frame length, expressed as a playback speed.
/// </summary>
public class AnimFrameDataOverride
{
    // Anim section name and how many frames this override moves this to
    Dictionary<string, int> overrides;

    // Don't play above this framerate or certain things will start breaking down.
    public int overrideFPS = 60;

    // Can be too high or too low compared to needed frames, but all sections should sum up to this number
    public int overrideFrameCount;

    public AnimFrameDataOverride(Dictionary<string, int> newOverrides)
    {
        overrides = newOverrides;
    }

    public AnimFrameData Generate(AnimFrameData frameData)
    {
        // Instance method is just a wrapper for the static method
        return Generate(this, frameData);
    }

    /// <summary>
    /// Works on a copy, so the source frame data is never changed. Every remaining section must
    /// have an override entry or the lookup throws.
    /// </summary>
    public static AnimFrameData Generate(AnimFrameDataOverride animDataOverride, AnimFrameData frameData)
    {
        AnimFrameData newFrameData = new AnimFrameData(frameData);

        #region Enact changes made by the override
        // Recomputed on each call as the sum of all override lengths, including zeros.
        animDataOverride.overrideFrameCount = 0;
        foreach (var pair in animDataOverride.overrides)
        {
            string sectionName = pair.Key;
            int newTotalFrames = pair.Value;

            // Adjust the overall total (starting at 0 in case an animation is being removed)
            if (newTotalFrames == 0)
            {
                // A length of 0 removes the section entirely, which also avoids dividing by zero
                // below.
                newFrameData.Remove(sectionName);
            }
            animDataOverride.overrideFrameCount += newTotalFrames;
        }

        foreach (var sectionPair in newFrameData.sections)
        {
            AnimSection section = sectionPair.Value;
            int totalAnimTiming = section.endFrame - section.startFrame + 1;
            // Example: a 30-frame section (0 to 29 inclusive) overridden to 15 frames plays at
            // speed 2.
            section.speed = (float)totalAnimTiming / animDataOverride.overrides[section.name];
        }
        #endregion

        return newFrameData;
    }
}
