/*
 * Registers three one-column, two-row tile-ID groups from the inherited template. All start with
 * ID 0 and differ in the second row.
 */
using static ContentBlock;

public class LightningWallDeco1 : LightningWallDeco
{
    public LightningWallDeco1() : base()
    {
        gridDecoGroups.Add("LightningWallDeco1_0", decoTemplate.Factory(new int[2, 1] { { 0 }, { 35 } }));
        gridDecoGroups.Add("LightningWallDeco1_1", decoTemplate.Factory(new int[2, 1] { { 0 }, { 36 } }));
        gridDecoGroups.Add("LightningWallDeco1_2", decoTemplate.Factory(new int[2, 1] { { 0 }, { 37 } }));
    }
}
