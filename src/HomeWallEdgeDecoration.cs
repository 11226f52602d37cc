/// <summary>
/// Clears every group WallEdgeDecoration set up and adds one three-row column of tile IDs from the
/// inherited decoTemplate. The left and right subclasses add a row 2 floor-east or floor-west test;
/// only the left adds a WallDoodad3 auto-tiler.
/// </summary>
public class HomeWallEdgeDecoration : WallEdgeDecoration {
	public HomeWallEdgeDecoration() {
		gridDecoGroups.groups.Clear();

		gridDecoGroups.Add("WallEdge", decoTemplate.Factory(new int[,] {
			{ 321 },
			{ 353 },
			{ 385 }
		}));
	}
}

public class HomeLeftWallEdgeDecoration : HomeWallEdgeDecoration {
	public HomeLeftWallEdgeDecoration() {
		placementTests.Add(new AdjTileTest(AdjTileTest.FloorEast) { conditionalRow = 2 });

		autoTilers.Add(new AutoTiler(tileLayerName: "WallDoodad3"));
	}
}

public class HomeRightWallEdgeDecoration : HomeWallEdgeDecoration {
	public HomeRightWallEdgeDecoration() {
		placementTests.Add(new AdjTileTest(AdjTileTest.FloorWest) { conditionalRow = 2 });
	}
}
