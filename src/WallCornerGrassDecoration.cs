/*
 * Draws grass at wall corners over a 2-row, 1-column footprint. Row 0 gets IDs on the WallDoodad
 * and Wall layers, and row 1 gets an ID on the Floor layer. The tests require wall terrain in row
 * 0, floor in row 1, no wall doodad and no pit override. The left and right subclasses add a
 * mirrored neighbour check, and only the left one adds auto tilers.
 */
using UnityEngine;

public class WallCornerGrassDecorationBase : Decoration
{
    public WallCornerGrassDecorationBase() : base()
    {
        // All three decorators share the key WallCornerGrass0, one per tile layer.
        gridDecoGroups.Add("WallCornerGrass0", new TileSetIDGridDecorator(
            new int[,] {
                { 141 },
                { 0 },
            }, tileLayerName: "WallDoodad"));

        gridDecoGroups.Add("WallCornerGrass0", new TileSetIDGridDecorator(
            new int[,] {
                { 98 },
                { 0 },
            }, tileLayerName: "Wall"));

        gridDecoGroups.Add("WallCornerGrass0", new TileSetIDGridDecorator(
            new int[,] {
                { 0 },
                { 130 },
            }, tileLayerName: "Floor"));

        placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
        placementTests.Add(PitOverrideTest.NoPitOverride);
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRow = 0 });
        placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalRow = 1 });
    }
}

public class LeftWallCornerGrassDecoration : WallCornerGrassDecorationBase
{
    public LeftWallCornerGrassDecoration() : base()
    {
        // East and SouthEast are combined with |, and a neighbour passes when it is wall terrain
        // or carries any overlay; the check is applied with conditionalRow -1.
        placementTests.Add(new AdjTileTest((Tile t) => t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None, MapOrdinalDirections.East | MapOrdinalDirections.SouthEast) { conditionalRow = -1 });

        // These are auto tilers for the WallDoodad and Floor layers, both skipping hallways; the
        // right variant adds none.
        autoTilers.Add(new AutoTiler(includeHallways: false, tileLayerName: "WallDoodad"));
        autoTilers.Add(new AutoTiler(includeHallways: false, tileLayerName: "Floor"));
    }
}

public class RightWallCornerGrassDecoration : WallCornerGrassDecorationBase
{
    public RightWallCornerGrassDecoration() : base()
    {
        placementTests.Add(new AdjTileTest((Tile t) => t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None, MapOrdinalDirections.West | MapOrdinalDirections.SouthWest) { conditionalRow = -1 });
    }
}
