/*
 * Adds BottomLeftCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco3.
 */
using static ContentBlock;

public class LightningLeftWallDeco3 : LightningWallDeco3
{
    public LightningLeftWallDeco3()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
    }
}
