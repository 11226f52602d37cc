/*
 * Adjacent-tile test whose inherited testFunc predicate matches tiles with the given terrain type.
 */
using UnityEngine;

public class AdjTerrainTest
    : AdjTileTest
{
    public AdjTerrainTest(Tile.TerrainType terrain, MapOrdinalDirections testDirs)
        :base(testDirs)
    {
        testFunc = delegate(Tile x) 
        {
            return x.terrain == terrain;
        };
    }
}
