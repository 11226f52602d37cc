/*
 * Plays animations on the component's animator, either restarting one clip each time it reaches
 * animEndTime or switching between animName and animName2 when the current clip passes its end
 * time. Each switch back to the first clip triggers the standard freeze-then-ease-out time scale
 * if a player is within 8 units.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class DeathSoundTest : AnimationRandomizer
{
    public override void Update()
    {
        if(repeatOne)
        {
            if(anim.AnimPlayed(animEndTime))
            {
                anim.Play(animName, -1, 0);
            }
        }
        else if(alternate)
        {
            // playFirst tells which clip is playing, so each clip is checked against its own end
            // time before the switch.
            if((playFirst && anim.AnimPlayed(animEndTime)) || (!playFirst && anim.AnimPlayed(animEndTime2)))
            {
                playFirst = !playFirst;
                anim.Play(playFirst ? animName : animName2, -1, 0);

                // The flag has just flipped, so this is true only on the switch back to animName.
                if(playFirst && InRange())
                {
                    TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one non-null active player is less than 8 world units away; with no
    /// players it returns false.
    /// </summary>
    bool InRange()
    {
        foreach(Player player in GameController.activePlayers)
        {
            if (player != null && Vector3.Distance(player.transform.position, transform.position) < 8f)
            {
                return true;
            }
        }

        return false;
    }

}
