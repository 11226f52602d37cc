using static ContentBlock;

/// <summary>
/// Three-tile wall trim limited to bottom wall overlay tiles.
/// </summary>
public class LightningMidWallDeco3 : LightningWallDeco3
{
    public LightningMidWallDeco3()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BotWallRow0);
    }
}
