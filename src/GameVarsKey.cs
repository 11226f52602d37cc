/// <summary>
/// Keys naming three stored game variables, with numeric values following declaration order from
/// zero.
/// </summary>
public enum GameVarsKey
{
    NewUpdate,
    TitleBG,
    BgmTrack
}
