/*
 * Places a four-row, one-column strip on the Floor layer at the east edge of a hallway stub with
 * no path. The cell needs a right connection, either optional or required, and its east neighbour
 * must belong to a room stub that is not a hallway. No pit may lie within four tiles east.
 * Priority and spawn chance match the other three room dividers.
 */
using UnityEngine;

public class RoomDivEastDecoration : Decoration
{
	public RoomDivEastDecoration() : base()
	{
        this.priority = 10;
		this.spawnChance = 1.4f;

        this.gridDecoGroups.Add("RoomDiv", new TileSetIDGridDecorator(new int[,] {{ 233 }, { 265 }, { 297 }, { 329 }},
            new string[,] {{ "Floor" }, { "Floor" }, { "Floor" }, { "Floor" }}, string.Empty, string.Empty, true));
		this.placementTests.Add(new RoomStubTest(RoomType.Hallway));
        this.placementTests.Add(PathTypeTest.None);
		// The two right-connection tests go into one composite entry instead of being added as
		// separate placement tests.
		CompositeTileGridTest compositeTest = new CompositeTileGridTest();
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.RightOptional));
		compositeTest.Add(new ConnectionTypeTest(Tile.ConnectionType.RightRequired));
		this.placementTests.Add(compositeTest);
		this.placementTests.Add(new AdjTileTest(t => t.roomStub != null && t.roomStub.type != RoomType.Hallway, MapOrdinalDirections.East));
		this.placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Floor, MapOrdinalDirections.East) { conditionalCol = -1 });
		this.placementTests.Add(new AdjTileTest(t => t.terrain != Tile.TerrainType.Pit, MapOrdinalDirections.East, new OrdinalMagnitude(4)));

		return;
	}
}
