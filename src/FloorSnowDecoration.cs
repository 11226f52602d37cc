/// <summary>
/// Lays IceTileSet snow IDs across a wall-over-floor edge. Every pattern is two rows deep and one
/// to three columns wide, within dimensions (2, 2, 1, 3). Each of the three templates pairs a
/// per-cell layer-name grid with ID grids of the same shape.
/// </summary>
public class FloorSnowDecoration : Decoration {
	public FloorSnowDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(2, 2, 1, 3);

		// Per-cell layer names: the top row goes to WallDoodad2 and the bottom row to FloorDoodad,
		// matching the row 0 wall tests and the row 1 floor test.
		var WallDoodad2_2x2Snow = new string[,] {
			{ "WallDoodad2", "WallDoodad2" },
			{ "FloorDoodad", "FloorDoodad" }
		};

		var WallDoodad2_3x2Snow = new string[,] {
			{ "WallDoodad2", "WallDoodad2", "WallDoodad2" },
			{ "FloorDoodad", "FloorDoodad", "FloorDoodad" }
		};

		var WallDoodad2_1x2Snow = new string[,] {
			{ "WallDoodad2" },
			{ "FloorDoodad" }
		};

		var decoTemplate2x2 = new TileSetIDGridDecoTemplate(null, "IceTileSet", WallDoodad2_2x2Snow);
		var decoTemplate1x2 = new TileSetIDGridDecoTemplate(null, "IceTileSet", WallDoodad2_1x2Snow);
		var decoTemplate3x2 = new TileSetIDGridDecoTemplate(null, "IceTileSet", WallDoodad2_3x2Snow);

		gridDecoGroups.Add("FloorSnow0", decoTemplate2x2.Factory(new int[,] {
			{ 833, 834 },
			{ 865, 866 }
		}));

		gridDecoGroups.Add("FloorSnow1", decoTemplate2x2.Factory(new int[,] {
			{ 844, 845 },
			{ 876, 877 }
		}));

		gridDecoGroups.Add("FloorSnow2", decoTemplate2x2.Factory(new int[,] {
			{ 839, 840 },
			{ 871, 872 }
		}));

		// FloorSnow3 is the only 3-column pattern, so it is the one group built with
		// decoTemplate3x2.
		gridDecoGroups.Add("FloorSnow3", decoTemplate3x2.Factory(new int[,] {
			{ 841, 842, 843 },
			{ 873, 874, 875 }
		}));

		gridDecoGroups.Add("FloorSnow4", decoTemplate1x2.Factory(new int[,] {
			{ 835 },
			{ 867 }
		}));

		gridDecoGroups.Add("FloorSnow5", decoTemplate1x2.Factory(new int[,] {
			{ 836 },
			{ 868 }
		}));

		gridDecoGroups.Add("FloorSnow6", decoTemplate1x2.Factory(new int[,] {
			{ 837 },
			{ 869 }
		}));

		// conditionalRow limits a test to one pattern row: row 0 must be wall with no WallDoodad2
		// set, and row 1 must be floor.
		placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRow = 0 });
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRow = 0 });
		placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor) { conditionalRow = 1 });
	}
}
