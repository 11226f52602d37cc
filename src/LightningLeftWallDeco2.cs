/*
 * Adds BottomLeftCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco2.
 */
using static ContentBlock;

public class LightningLeftWallDeco2 : LightningWallDeco2
{
    public LightningLeftWallDeco2()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
    }
}
