/*
 * Adjacent-tile test whose inherited testFunc predicate matches tiles carrying the given overlay.
 */
using UnityEngine;

public class AdjOverlayTest
    : AdjTileTest
{
    public AdjOverlayTest(Tile.OverlayType overlay, MapOrdinalDirections testDirs)
        : base(testDirs)
    {
        testFunc = delegate(Tile x) 
        {
            return x.overlay == overlay;
        };
    }
}
