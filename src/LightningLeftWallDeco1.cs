/*
 * Adds BottomLeftCornerRow0 after the tile groups and overlay test inherited from
 * LightningWallDeco1.
 */
using static ContentBlock;

public class LightningLeftWallDeco1 : LightningWallDeco1
{
    public LightningLeftWallDeco1()
    {
        // Only show cap ends
        placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
    }
}
