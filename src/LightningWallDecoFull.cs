/*
 * Registers three one-column, six-row groups. Each one is the matching LightningWallDeco4 group
 * with one more ID appended at the end.
 */
using static ContentBlock;

public class LightningWallDecoFull : LightningWallDeco
{
    public LightningWallDecoFull() : base()
    {
        gridDecoGroups.Add("LightningWallDecoFull0", decoTemplate.Factory(new int[6, 1] { { 0 }, { 35 }, { 67 }, { 69 }, { 546 }, { 578 } }));
        gridDecoGroups.Add("LightningWallDecoFull1", decoTemplate.Factory(new int[6, 1] { { 0 }, { 36 }, { 68 }, { 70 }, { 547 }, { 579 } }));
        gridDecoGroups.Add("LightningWallDecoFull2", decoTemplate.Factory(new int[6, 1] { { 0 }, { 37 }, { 69 }, { 66 }, { 548 }, { 580 } }));
    }
}
