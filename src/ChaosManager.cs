/// <summary>
/// Game-wide tuning values shared by the scripts.
/// </summary>
public static class ChaosManager
{
    public static ChaosManagerData data = new ChaosManagerData();
}

public class ChaosManagerData
{
    /// <summary>
    /// How far from the listener a positional sound is still heard (the standard 24-unit range of
    /// SoundManager.PlayAudioWithDistance).
    /// </summary>
    public float audioMaxDistance = 24f;
}
