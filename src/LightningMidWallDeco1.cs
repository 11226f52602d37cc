using static ContentBlock;

/// <summary>
/// One-tile wall trim limited to bottom wall overlay tiles.
/// </summary>
public class LightningMidWallDeco1 : LightningWallDeco1
{
    public LightningMidWallDeco1()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BotWallRow0);
    }
}
