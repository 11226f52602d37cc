/// <summary>
/// Breaks like any torch, then spawns a chaotic burst at its position and plays a sound.
/// </summary>
public class FinalBossTorch : Torch
{
    public override void Break()
    {
        base.Break();

        ChaoticBurst.CreateBurst(transform.position);
        SoundManager.PlayAudio("BuyCursedRelic", SoundManager.StandardPitchRange, false, 0.5f);
    }
}
