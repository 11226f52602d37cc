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
    public static void PlayDirectional(this Animator anim, string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        AnimationExtension.PlayDirectional(anim, stateName, layer, normalizedTime);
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

    /// <summary>
    /// Instantiates the prefab (the receiver) through Globals.ChaosInst: under parentTransform, at
    /// the position and rotation if given, else at the origin with no rotation.
    /// </summary>
    public static T ChaosInst<T>(this GameObject givenPrefab, Transform parentTransform = null, Vector3? givenPosition = null, Quaternion? givenQuaternion = null)
    {
        return Globals.ChaosInst<T>(givenPrefab, parentTransform, givenPosition, givenQuaternion);
    }

    /// <summary>
    /// Instantiates the prefab (the receiver) at the position, with no parent, through
    /// Globals.ChaosInst.
    /// </summary>
    public static T ChaosInst<T>(this GameObject givenPrefab, Vector3 givenPosition, Quaternion? givenQuaternion = null)
    {
        return Globals.ChaosInst<T>(givenPrefab, null, givenPosition, givenQuaternion);
    }

    /// <summary>
    /// The vector turned a quarter turn, through Globals.GetPerpendicular (horizontal true: to the
    /// left, false: to the right).
    /// </summary>
    public static Vector2 GetPerpendicular(this Vector2 givenVector, bool horizontal = true)
    {
        return Globals.GetPerpendicular(givenVector, horizontal);
    }

    /// <summary>
    /// The Z rotation (euler angles) that points up along the direction, through Globals.GetRotationVector.
    /// </summary>
    public static Vector3 GetRotationVector(this Vector3 input)
    {
        return Globals.GetRotationVector(input);
    }

    public static Vector3 GetRotationVector(this Vector2 input)
    {
        return Globals.GetRotationVector(input);
    }

    /// <summary>
    /// The rotation that points up along the (normalized) direction, through Globals.GetRotationQuaternion.
    /// </summary>
    public static Quaternion GetRotationQuaternion(this Vector2 normalizedTargetVector)
    {
        return Globals.GetRotationQuaternion(normalizedTargetVector);
    }

    /// <summary>
    /// The facing direction of the vector's larger axis, through Globals.GetPrimaryDirection.
    /// </summary>
    public static FacingDirection GetPrimaryDirection(this Vector3 givenVector, bool ignoreY = false, bool ignoreX = false)
    {
        return Globals.GetPrimaryDirection(givenVector, ignoreY, ignoreX);
    }

    /// <summary>
    /// The point up to givenRange along givenDir from this start, kept off walls on givenLayer,
    /// through Globals.GetSafeLinecastVector.
    /// </summary>
    public static Vector2 GetSafeLinecastVector(this Vector2 givenStart, Vector2 givenDir, float givenRange, LayerMask givenLayer)
    {
        return Globals.GetSafeLinecastVector(givenStart, givenDir, givenRange, givenLayer);
    }

    /// <summary>
    /// Plays the sound with this ID at the position (or the transform's), through
    /// SoundManager.PlayAudioWithDistance; loop makes the started source repeat.
    /// </summary>
    public static AudioSource PlayAudioWithDistance(this string audioID, Vector2? soundOrigin = null, Transform originTrans = null,
        float maxDistFromListener = 24f, float overrideVol = -1f, float overridePitch = 1f, bool ignoreTimeRestriction = false, bool loop = false)
    {
        AudioSource source = SoundManager.PlayAudioWithDistance(audioID, soundOrigin, originTrans, maxDistFromListener, overrideVol,
            overridePitch, ignoreTimeRestriction);
        if (source != null && loop)
        {
            source.loop = true;
        }
        return source;
    }

    /// <summary>
    /// Plays the sound with this ID at the position with the standard random pitch, through
    /// SoundManager.PlayWithDistAndSPR.
    /// </summary>
    public static AudioSource PlayWithDistAndSPR(this string givenID, Vector2 givenPosition, float pitchMod = 1f)
    {
        return SoundManager.PlayWithDistAndSPR(givenID, givenPosition, pitchMod);
    }

    /// <summary>
    /// Starts the sound with this ID looping at originTrans unless givenAudio still plays, through
    /// SoundManager.PlayIfNotPlaying.
    /// </summary>
    public static AudioSource PlayIfNotPlaying(this string audioID, AudioSource givenAudio, Transform originTrans,
        bool useStdPitchOverride = true, float overridePitch = -1f, float overrideVolume = -1f)
    {
        return SoundManager.PlayIfNotPlaying(audioID, givenAudio, originTrans, useStdPitchOverride, overridePitch, overrideVolume);
    }
}
