/*
 * Adds rectangular tall grass patches on FloorDoodad of 3x3, 3x4, 4x4 and 4x2 tiles, given as rows
 * by columns. It also requires floor in the two-tile surround.
 */
using UnityEngine;

public class TallGrassPatchDecoration : TallGrassDecoration
{
    public TallGrassPatchDecoration() : base ()
    {
        TileSetIDGridDecoTemplate template = new TileSetIDGridDecoTemplate("FloorDoodad");

        gridDecoGroups.Add("TallGrassPatch0", template.Factory(new int[3, 3]));
        gridDecoGroups.Add("TallGrassPatch1", template.Factory(new int[3, 4]));
        gridDecoGroups.Add("TallGrassPatch2", template.Factory(new int[4, 4]));
        gridDecoGroups.Add("TallGrassPatch3", template.Factory(new int[4, 2]));

        placementTests.Add(AdjTileTest.FloorSurround2);
    }
}
