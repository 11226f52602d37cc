/*
 * Places a one-row, four-column strip on the Floor layer along the north edge of a hallway stub
 * with no path. The cell needs a top connection, either optional or required, floor to the north
 * at row 0, and a non-hallway room stub to the north. No pit may lie within four tiles north.
 */
using UnityEngine;

public class RoomDivNorthDecoration : Decoration
{
	public RoomDivNorthDecoration() : base()
	{
        this.priority = 10;
		this.spawnChance = 1.4f;

        this.gridDecoGroups.Add("RoomDiv", new TileSetIDGridDecorator(new int[,] {{ 323, 324, 325, 326 }},
            new string[,] {{ "Floor", "Floor", "Floor", "Floor" }}, string.Empty, string.Empty, true));
		this.placementTests.Add(new RoomStubTest(RoomType.Hallway));
        this.placementTests.Add(PathTypeTest.None);
		// The two top-connection tests go into one composite entry instead of being added as
		// separate placement tests.
		CompositeTileGridTest compositeTest = new CompositeTileGridTest();
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.TopOptional));
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.TopRequired));
		this.placementTests.Add(compositeTest);
		this.placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Floor, MapOrdinalDirections.North){ conditionalRow = 0 });
		this.placementTests.Add(new AdjTileTest(t => t.roomStub != null && t.roomStub.type != RoomType.Hallway, MapOrdinalDirections.North));
		this.placementTests.Add(new AdjTileTest(t => t.terrain != Tile.TerrainType.Pit, MapOrdinalDirections.North, new OrdinalMagnitude(4)));

		return;
	}
}
