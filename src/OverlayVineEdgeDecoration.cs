/*
 * Places a single vine edge tile, ID 642, on the OverlayDoodad layer next to an existing vine. The
 * base class sets the 1x1 grid and the shared tests: no overlay or WallDoodad4 doodad, Wall
 * terrain at row 1, and a composite of the top-wall and bottom-corner overlay tests. The left and
 * right subclasses mirror each other. Each needs a neighbour holding one of the six listed vine
 * IDs on one side, and on the other side either no overlay doodad or a 642 tile whose flipX
 * matches that side. Only the right variant adds an auto tiler.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class OverlayVineEdgeDecorationBase : Decoration
{
    /// <summary>
    /// Field initializers run before any constructor body, so this array is filled before the
    /// subclass lambdas capture it.
    /// </summary>
    protected int[] vineOverlayTileSetIDs = new int[6] { 673, 674, 675, 676, 677, 678 };

    public OverlayVineEdgeDecorationBase()
    {
        // Unlike the other overlay templates here, this one also passes a 1x1 layer-name grid
        // naming OverlayDoodad.
        TileSetIDGridDecoTemplate overlayTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", "EarthTileSet", new string[,] { { "OverlayDoodad"} });

        gridDecoGroups.Add("Vine_1x1", overlayTemplate.Factory(new int[,] { { 642 } }));

        placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoWallDoodad4SetTest);
        TerrainTypeTest floorRowTest = new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRow = 1 };
        placementTests.Add(floorRowTest);

        CompositeTileGridTest midTest = new CompositeTileGridTest();
        midTest.Add(OverlayTypeTest.TopWallRow0);
        midTest.Add(OverlayTypeTest.BottomRightWall);
        midTest.Add(OverlayTypeTest.BottomLeftWall);
        placementTests.Add(midTest);
    }
}

public class LeftOverlayVineEdgeDecoration : OverlayVineEdgeDecorationBase
{
    public LeftOverlayVineEdgeDecoration() : base()
    {
        // The && short-circuits, so a neighbour without an overlay doodad fails before its
        // tileSetID is looked up in the array.
        placementTests.Add(new AdjTileTest((Tile t) => t.layers["OverlayDoodad"].hasDoodad && vineOverlayTileSetIDs.Contains(t.layers["OverlayDoodad"].tileSetID), MapOrdinalDirections.West));
        // The east side passes when it is empty or already holds a flipped 642 edge; the right
        // variant checks for an unflipped one instead.
        placementTests.Add(new AdjTileTest((Tile t) => !t.layers["OverlayDoodad"].hasDoodad || (t.layers["OverlayDoodad"].flipX && t.layers["OverlayDoodad"].tileSetID == 642), MapOrdinalDirections.East));
    }
}

public class RightOverlayVineEdgeDecoration : OverlayVineEdgeDecorationBase
{
    public RightOverlayVineEdgeDecoration() : base()
    {
        placementTests.Add(new AdjTileTest((Tile t) => t.layers["OverlayDoodad"].hasDoodad && vineOverlayTileSetIDs.Contains(t.layers["OverlayDoodad"].tileSetID), MapOrdinalDirections.East));
        placementTests.Add(new AdjTileTest((Tile t) => !t.layers["OverlayDoodad"].hasDoodad || (!t.layers["OverlayDoodad"].flipX && t.layers["OverlayDoodad"].tileSetID == 642), MapOrdinalDirections.West));

        autoTilers.Add(new AutoTiler(includeHallways: false, tileLayerName: "OverlayDoodad"));
    }
}
