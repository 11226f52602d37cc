using UnityEngine;
using Chaos.AnimatorExtensions;
using Chaos.VectorExtensions;

/// <summary>
/// Many scripts call the animator and vector helpers without importing a Chaos namespace, so
/// these entry points sit in the global namespace. The animator ones hand on to
/// Chaos.AnimatorExtensions.AnimationExtension and Randomize to Chaos.VectorExtensions.VectorExtension,
/// which hold the behaviour.
/// </summary>
public static class GlobalExtension
{
    public static void PlayDirectional(this Animator anim, string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity,
        float animStartTime = float.NaN, float animExecTime = float.NaN, float animTime = float.NaN, float startTime = float.NaN,
        float startAt = float.NaN, float animationStartTime = float.NaN, float animSpeed = float.NaN, float animPlaySpeed = float.NaN)
    {
        AnimationExtension.PlayDirectional(anim, stateName, layer, normalizedTime, animStartTime, animExecTime, animTime, startTime,
            startAt, animationStartTime, animSpeed, animPlaySpeed);
    }

    public static bool AnimPlayed(this Animator anim, float primaryTrigger = 1f)
    {
        return AnimationExtension.AnimPlayed(anim, primaryTrigger);
    }

    public static float GetAnimTime(this Animator anim)
    {
        return AnimationExtension.GetAnimTime(anim);
    }

    public static AnimationClip GetAnimClip(this Animator anim, string clipName)
    {
        return AnimationExtension.GetAnimClip(anim, clipName);
    }

    public static void AdjustAnimSpeed(this Animator anim, string clipName, float duration)
    {
        AnimationExtension.AdjustAnimSpeed(anim, clipName, duration);
    }

    public static void AdjustAnimSpeed(this Animator anim, AnimationClip clip, float duration)
    {
        AnimationExtension.AdjustAnimSpeed(anim, clip, duration);
    }

    /// <summary>
    /// The vector with z = 0.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 vec)
    {
        return new Vector3(vec.x, vec.y, 0f);
    }

    /// <summary>
    /// The x and y of the vector; z is dropped.
    /// </summary>
    public static Vector2 ToVector2(this Vector3 vec)
    {
        return new Vector2(vec.x, vec.y);
    }

    public static Vector2 Randomize(this Vector2 vec, float range = 1f, float radius = -1f, float minRadius = 1f)
    {
        return VectorExtension.Randomize(vec, range, radius, minRadius);
    }
}
