using static ContentBlock;

/// <summary>
/// Four-tile wall trim limited to bottom wall overlay tiles.
/// </summary>
public class LightningMidWallDeco4 : LightningWallDeco4
{
    public LightningMidWallDeco4()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BotWallRow0);
    }
}
