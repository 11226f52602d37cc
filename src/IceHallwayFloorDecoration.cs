/*
 * Sets up a one-cell floor decoration for hallway stubs. It is placed only on floor cells
 * surrounded by floor, with no path and no connection on the cell or on any tile one step away in
 * any direction. Its auto-tiler gets three integer values for the Floor layer.
 */
using UnityEngine;

public class IceHallwayFloorDecoration : Decoration
{
	public IceHallwayFloorDecoration() : base()
	{
		this.dimensions = new GridDimensions(1, 1, 1, 1);
		this.spawnChance = 1f;

        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(AdjTileTest.FloorSurround);
        this.placementTests.Add(PathTypeTest.None);
		this.placementTests.Add(new RoomStubTest(RoomType.Hallway));
		this.placementTests.Add(new ConnectionTypeTest(Tile.ConnectionType.None));
		this.placementTests.Add(new AdjTileTest(t => t.connection == Tile.ConnectionType.None, MapOrdinalDirections.Everything, new OrdinalMagnitude(1)));
        this.placementTests.Add(AdjTileTest.NoPathSurround);

        this.autoTilers.Add(new AutoTiler(new int[] { 259, 260, 261 }, null, null, false, false, null, "Floor"));

		return;
	}
}
