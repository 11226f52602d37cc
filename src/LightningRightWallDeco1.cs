/*
 * Adds BottomRightCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco1.
 */
using static ContentBlock;

public class LightningRightWallDeco1 : LightningWallDeco1
{
    public LightningRightWallDeco1()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
    }
}
