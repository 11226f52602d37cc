/// <summary>
/// Selects a background music arrangement; None is pinned at -1, so the other three count up from
/// zero.
/// </summary>
public enum BGMTrackType
{
    None = -1,
    Original,
    Jazz,
    Piano
}
