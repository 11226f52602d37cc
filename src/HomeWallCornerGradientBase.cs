/// <summary>
/// Shared base that puts one three-row, single-column tile-ID pattern on wall through a
/// "WallDoodad4" template. The left and right subclasses add a row 0 test that the tile to the east
/// or the west has an overlay. Only the left one also adds a WallDoodad4 auto-tiler.
/// </summary>
public class HomeWallCornerGradientBase : WallCornerGradientBase {
	TileSetIDGridDecoTemplate decoTemplate;

	public HomeWallCornerGradientBase() {
		decoTemplate = new TileSetIDGridDecoTemplate("WallDoodad4");

		gridDecoGroups.Add("WallCornerGradient0", decoTemplate.Factory(new int[,] {
				{ 385 },
				{ 417 },
				{ 449 }
			}));

		placementTests.Add(TerrainTypeTest.Wall);
	}
}

public class HomeLeftWallCornerGradientDecoration : HomeWallCornerGradientBase {
	public HomeLeftWallCornerGradientDecoration() {
		placementTests.Add(new AdjTileTest((Tile t) => {
			return t.overlay != Tile.OverlayType.None;
		}, MapOrdinalDirections.East) { conditionalRow = 0 });

		autoTilers.Add(new AutoTiler(tileLayerName: "WallDoodad4"));
	}
}

public class HomeRightWallCornerGradientDecoration : HomeWallCornerGradientBase {
	public HomeRightWallCornerGradientDecoration() {
		placementTests.Add(new AdjTileTest((Tile t) => {
			return t.overlay != Tile.OverlayType.None;
		}, MapOrdinalDirections.West) { conditionalRow = 0 });
	}
}
