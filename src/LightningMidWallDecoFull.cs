/*
 * Adds BotWallRow0 after the tile groups and overlay test inherited from LightningWallDecoFull.
 */
using static ContentBlock;

public class LightningMidWallDecoFull : LightningWallDecoFull
{
    public LightningMidWallDecoFull()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BotWallRow0);
    }
}
