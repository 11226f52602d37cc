using UnityEngine;

namespace Chaos.AnimatorExtensions
{
    public static class AnimationExtension
    {
        /// <summary>
        /// Plays a state whose name already carries the facing direction ("Run" + facingDirection).
        /// normalizedTime is the start time; when none is given the state keeps its current time if
        /// it is already playing, as Play does.
        /// </summary>
        public static void PlayDirectional(this Animator anim, string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (anim == null) { return; }

            anim.Play(stateName, layer, normalizedTime);
        }

        /// <summary>
        /// True once the current state of the base layer has reached the given normalized time
        /// (1 = played once through; values above 1 wait for further loops).
        /// </summary>
        public static bool AnimPlayed(this Animator anim, float primaryTrigger = 1f)
        {
            if (anim == null) { return true; }
            return anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= primaryTrigger;
        }

        /// <summary>
        /// The normalized time of the current state of the base layer.
        /// </summary>
        public static float GetAnimTime(this Animator anim)
        {
            if (anim == null) { return 0f; }
            return anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }

        /// <summary>
        /// The clip of the animator's controller with the given name, or null when it has none.
        /// </summary>
        public static AnimationClip GetAnimClip(this Animator anim, string clipName)
        {
            if (anim == null || anim.runtimeAnimatorController == null) { return null; }
            foreach (AnimationClip clip in anim.runtimeAnimatorController.animationClips)
            {
                if (clip != null && clip.name == clipName) { return clip; }
            }
            return null;
        }

        /// <summary>
        /// Sets the animator's speed so that the named clip plays through in the given duration
        /// (seconds). Nothing changes when the clip is missing or the duration is not positive.
        /// </summary>
        public static void AdjustAnimSpeed(this Animator anim, string clipName, float duration)
        {
            AdjustAnimSpeed(anim, GetAnimClip(anim, clipName), duration);
        }

        public static void AdjustAnimSpeed(this Animator anim, AnimationClip clip, float duration)
        {
            if (anim == null || clip == null || duration <= 0f) { return; }
            anim.speed = clip.length / duration;
        }
    }
}
