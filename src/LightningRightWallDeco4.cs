/*
 * Adds BottomRightCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco4.
 */
using static ContentBlock;

public class LightningRightWallDeco4 : LightningWallDeco4
{
    public LightningRightWallDeco4()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
    }
}
