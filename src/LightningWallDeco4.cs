/*
 * Registers three one-column, five-row groups. Each one is the matching LightningWallDeco3 group
 * with one more row added.
 */
using static ContentBlock;

public class LightningWallDeco4 : LightningWallDeco
{
    public LightningWallDeco4() : base()
    {
        gridDecoGroups.Add("LightningWallDeco4_0", decoTemplate.Factory(new int[5, 1] { { 0 }, { 35 }, { 67 }, { 69 }, { 546 } }));
        gridDecoGroups.Add("LightningWallDeco4_1", decoTemplate.Factory(new int[5, 1] { { 0 }, { 36 }, { 68 }, { 70 }, { 547 } }));
        gridDecoGroups.Add("LightningWallDeco4_2", decoTemplate.Factory(new int[5, 1] { { 0 }, { 37 }, { 69 }, { 66 }, { 548 } }));
    }
}
