/*
 * Adds BottomLeftCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDecoFull.
 */
using static ContentBlock;

public class LightningLeftWallDecoFull : LightningWallDecoFull
{
    public LightningLeftWallDecoFull()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
    }
}
