using static ContentBlock;

/// <summary>
/// Two-tile wall trim limited to bottom wall overlay tiles.
/// </summary>
public class LightningMidWallDeco2 : LightningWallDeco2
{
    public LightningMidWallDeco2()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BotWallRow0);
    }
}
