/// <summary>
/// Registers four frost tile-ID patterns from one template made with "FloorDoodad2" and
/// "IceTileSet", at a 0.03 spawn chance. They are placed only on floor tiles that pass the four
/// tests below; dimensions stays at whatever the base constructor sets.
/// </summary>
public class FloorFrostDecoration : Decoration {
	public FloorFrostDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		spawnChance = 0.03f;

		var decoTemplate = new TileSetIDGridDecoTemplate("FloorDoodad2", "IceTileSet");

		// FloorFrost0 is 2 rows by 4 columns, while groups 1 to 3 are each 3 by 3.
		gridDecoGroups.Add("FloorFrost0", decoTemplate.Factory(new int[,] {
			{ 964, 965, 966, 967 },
			{ 996, 997, 998, 999 }
		}));

		gridDecoGroups.Add("FloorFrost1", decoTemplate.Factory(new int[,] {
			{ 904, 905, 906 },
			{ 936, 937, 938 },
			{ 968, 969, 970 }
		}));

		gridDecoGroups.Add("FloorFrost2", decoTemplate.Factory(new int[,] {
			{ 907, 908, 909 },
			{ 939, 940, 941 },
			{ 971, 972, 973 }
		}));

		gridDecoGroups.Add("FloorFrost3", decoTemplate.Factory(new int[,] {
			{ 910, 911, 912 },
			{ 942, 943, 944 },
			{ 974, 975, 976 }
		}));

		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(AdjTileTest.FloorSurround);
		placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
		placementTests.Add(PathTypeTest.None);
	}
}
