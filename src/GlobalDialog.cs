/// <summary>
/// A short message in the current language shown to everyone, e.g. the title screen's
/// "connect a second controller" note. It is shown on the game UI's notice line.
/// </summary>
public static class GlobalDialog
{
    /// <summary>
    /// Shows the UI text with the given ID for duration seconds.
    /// </summary>
    public static void Display(string textID, float duration)
    {
        GameUI.BroadcastNoticeMessage(TextManager.GetUIText(textID), duration);
    }
}
