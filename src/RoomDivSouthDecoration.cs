/*
 * Places a one-row, four-column strip on the Floor layer along the south edge of a hallway stub
 * with no path. The cell needs a bottom connection, either optional or required, floor to the
 * south at row -1, and a non-hallway room stub to the south. No pit may lie within four tiles
 * south.
 */
using UnityEngine;

public class RoomDivSouthDecoration : Decoration
{
	public RoomDivSouthDecoration() : base()
	{
        this.priority = 10;
		this.spawnChance = 1.4f;

        this.gridDecoGroups.Add("RoomDiv", new TileSetIDGridDecorator(new int[,] {{ 291, 292, 293, 294 }},
            new string[,] {{ "Floor", "Floor", "Floor", "Floor" }}, string.Empty, string.Empty, true));
		this.placementTests.Add(new RoomStubTest(RoomType.Hallway));
        this.placementTests.Add(PathTypeTest.None);
		// The two bottom-connection tests go into one composite entry instead of being added as
		// separate placement tests.
		CompositeTileGridTest compositeTest = new CompositeTileGridTest();
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.BottomOptional));
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.BottomRequired));
		this.placementTests.Add(compositeTest);
		this.placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Floor, MapOrdinalDirections.South) { conditionalRow = -1 });
		this.placementTests.Add(new AdjTileTest(t => t.roomStub != null && t.roomStub.type != RoomType.Hallway, MapOrdinalDirections.South));
		this.placementTests.Add(new AdjTileTest(t => t.terrain != Tile.TerrainType.Pit, MapOrdinalDirections.South, new OrdinalMagnitude(4)));

		return;
	}
}
