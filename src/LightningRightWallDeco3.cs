/*
 * Adds BottomRightCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco3.
 */
using static ContentBlock;

public class LightningRightWallDeco3 : LightningWallDeco3
{
    public LightningRightWallDeco3()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
    }
}
