/// <summary>
/// Named levels of GameController.CurrentDifficulty, which counts up from 0 (the first tier of a
/// normal run) as the run goes on, so a level can be compared with it directly.
/// </summary>
public static class GameDifficulty
{
    /// <summary>
    /// Any difficulty above the base one; enemies switch on their harder behaviour from here.
    /// </summary>
    public const int Hard = 1;
}
