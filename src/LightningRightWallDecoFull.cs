/*
 * Adds BottomRightCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDecoFull.
 */
using static ContentBlock;

public class LightningRightWallDecoFull : LightningWallDecoFull
{
    public LightningRightWallDecoFull()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
    }
}
