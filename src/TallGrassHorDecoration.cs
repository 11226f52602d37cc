/*
 * Adds horizontal tall grass strips of 2, 3 and 4 tiles as single-row has-doodad grids on
 * FloorDoodad, plus a WallNorth adjacency test applied with conditionalRow 0.
 */
using UnityEngine;

public class TallGrassHorDecoration : TallGrassDecoration
{
    public TallGrassHorDecoration() : base()
    {
        gridDecoGroups.Add("TallGrassHorDeco2", new HasDoodadGridDecorator(new bool[,] { { true, true } }, "FloorDoodad"));
        gridDecoGroups.Add("TallGrassHorDeco3", new HasDoodadGridDecorator(new bool[,] { { true, true, true } }, "FloorDoodad"));
        gridDecoGroups.Add("TallGrassHorDeco4", new HasDoodadGridDecorator(new bool[,] { { true, true, true, true } }, "FloorDoodad"));

        placementTests.Add(new AdjTileTest(AdjTileTest.WallNorth) { conditionalRow = 0 });
    }
}
