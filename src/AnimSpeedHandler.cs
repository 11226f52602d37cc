/*
 * Keeps an Animator's playback speed in a synced stat, applies modifiers to that stat, and writes
 * the stat's current value back to the Animator; a null Animator makes Modify do nothing.
 */
using UnityEngine;

public class AnimSpeedHandler
{
    private Animator anim;
    public SyncedNumVarStat animSpeedStat;

    public AnimSpeedHandler(Animator givenAnim)
    {
        this.anim = givenAnim;

        if (anim != null)
        {
            this.animSpeedStat = new SyncedNumVarStat(givenAnim.speed);
        }
    }

    public void Modify(NumVarStatMod givenMod, bool givenStatus)
    {
        if (this.anim == null)
            return;

        animSpeedStat.Modify(givenMod, givenStatus);
        anim.speed = animSpeedStat.CurrentValue;
    }
}
