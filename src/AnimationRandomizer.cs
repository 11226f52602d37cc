/*
 * Starts an Animator clip at a random point so copies of the same object fall out of sync, then
 * optionally keeps replaying it or alternates it with a second clip; when neither is wanted the
 * component removes itself after that first play.
 */
using UnityEngine;

public class AnimationRandomizer : MonoBehaviour {
    protected Animator anim;
    public string animName;
    public float minTime;
    public float maxTime = 1f;
    public float animSpeed = 1f;
    public bool alternate = false;
    public bool repeatOne = false;

    protected bool playFirst = false;
    public float animEndTime = 1f;
    public string animName2;
    public float animEndTime2 = 1f;

    public virtual void Start() {
        anim = GetComponent<Animator>();
        if(anim != null) {
            PlayAnim();
        }

        // A missing Animator or a one-shot setup leaves Update nothing to do, so the component is
        // destroyed; repeatOne is checked before alternate, so repeatOne wins when both are set.
        if(anim == null || !repeatOne && !alternate) {
            Destroy(this);
        }
    }

    public virtual void Update() {
        if(repeatOne) {
            if(anim.AnimPlayed(animEndTime)) {
                anim.Play(animName);
            }
        } 
        else if(alternate) {
            // PlayAnim sets playFirst to true, so the first clip is watched against animEndTime;
            // when it ends the flag flips and animName2 plays until animEndTime2, then back again.
            if((playFirst && anim.AnimPlayed(animEndTime)) ||
               (!playFirst && anim.AnimPlayed(animEndTime2))) {
                playFirst = !playFirst;
                anim.Play(playFirst ? animName : animName2);
            }
        }
    }

    public void PlayAnim() {
        anim.speed = animSpeed;
        // Layer -1 lets Unity pick the layer, and the third argument is the normalized start time;
        // for example, min 0 and max 1 starts anywhere within the clip.
        anim.Play(animName, -1, Random.Range(minTime, maxTime));
        playFirst = true;
    }
}
