/*
 * Adds BottomLeftCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco4.
 */
using static ContentBlock;

public class LightningLeftWallDeco4 : LightningWallDeco4
{
    public LightningLeftWallDeco4()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
    }
}
