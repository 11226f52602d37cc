/*
 * Registers three one-column, four-row groups. Each one is the matching LightningWallDeco2 group
 * with one more row added.
 */
using static ContentBlock;

public class LightningWallDeco3 : LightningWallDeco
{
    public LightningWallDeco3() : base()
    {
        gridDecoGroups.Add("LightningWallDeco3_0", decoTemplate.Factory(new int[4, 1] { { 0 }, { 35 }, { 67 }, { 69 } }));
        gridDecoGroups.Add("LightningWallDeco3_1", decoTemplate.Factory(new int[4, 1] { { 0 }, { 36 }, { 68 }, { 70 } }));
        gridDecoGroups.Add("LightningWallDeco3_2", decoTemplate.Factory(new int[4, 1] { { 0 }, { 37 }, { 69 }, { 66 } }));
    }
}
