/*
 * Registers three one-column, three-row groups. Each one is the matching LightningWallDeco1 group
 * with one more row.
 */
using static ContentBlock;

public class LightningWallDeco2 : LightningWallDeco
{
    public LightningWallDeco2() : base()
    {
        gridDecoGroups.Add("LightningWallDeco2_0", decoTemplate.Factory(new int[3, 1] { { 0 }, { 35 }, { 67 } }));
        gridDecoGroups.Add("LightningWallDeco2_1", decoTemplate.Factory(new int[3, 1] { { 0 }, { 36 }, { 68 } }));
        gridDecoGroups.Add("LightningWallDeco2_2", decoTemplate.Factory(new int[3, 1] { { 0 }, { 37 }, { 69 } }));
    }
}
