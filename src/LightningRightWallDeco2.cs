/*
 * Adds BottomRightCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco2.
 */
using static ContentBlock;

public class LightningRightWallDeco2 : LightningWallDeco2
{
    public LightningRightWallDeco2()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
    }
}
