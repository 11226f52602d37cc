/*
 * Places a four-row, one-column strip on the Floor layer at the west edge of a hallway stub with
 * no path. The cell needs a left connection, either optional or required, floor to the west at
 * column 0, and a non-hallway room stub to the west. No pit may lie within four tiles west.
 */
using UnityEngine;

public class RoomDivWestDecoration : Decoration
{
	public RoomDivWestDecoration() : base()
	{
        this.priority = 10;
		this.spawnChance = 1.4f;

        this.gridDecoGroups.Add("RoomDiv", new TileSetIDGridDecorator(new int[,] {{ 232 }, { 264 }, { 296 }, { 328 }},
            new string[,] {{ "Floor" }, { "Floor" }, { "Floor" }, { "Floor" }}, string.Empty, string.Empty, true));
		this.placementTests.Add(new RoomStubTest(RoomType.Hallway));
        this.placementTests.Add(PathTypeTest.None);
		// The two left-connection tests go into one composite entry instead of being added as
		// separate placement tests.
		CompositeTileGridTest compositeTest = new CompositeTileGridTest();
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.LeftOptional));
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.LeftRequired));
		this.placementTests.Add(compositeTest);
		this.placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Floor, MapOrdinalDirections.West) { conditionalCol = 0 });
		this.placementTests.Add(new AdjTileTest(t => t.roomStub != null && t.roomStub.type != RoomType.Hallway, MapOrdinalDirections.West));
		this.placementTests.Add(new AdjTileTest(t => t.terrain != Tile.TerrainType.Pit, MapOrdinalDirections.West, new OrdinalMagnitude(4)));

		return;
	}
}
