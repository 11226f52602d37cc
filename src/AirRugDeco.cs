/*
 * Builds rugs as FloorDoodad tile grids in four sizes: 4x6, 4x8, 6x4 and 6x6. They share the
 * AirFloorDoodadLarge spawn group and 12-unit spacing with the floor grates, and their tests
 * require floor two tiles around with no floor doodad, connection or obstacle. Every grid keeps
 * 900, 905, 996 and 1001 in its four corners and fills the rest from the same set of IDs.
 */
using UnityEngine;

public class AirRugDeco : Decoration {
	protected TileSetIDGridDecoTemplate decoTemplate;

	public AirRugDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		spawnChance = 0.2f;
		minDupeDistance = 12f;
		globalSpawnGroup = "AirFloorDoodadLarge";
		
		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(AdjTileTest.FloorSurround2);
		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(ConnectionTypeTest.None);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);

		// Must be assigned before the Factory calls below, which would otherwise dereference a
		// null field.
		decoTemplate = new TileSetIDGridDecoTemplate("FloorDoodad");

		gridDecoGroups.Add("AirRug0",decoTemplate.Factory(new int[4,6]
		  	{
				{900, 901, 902, 903, 904, 905},
				{932, 933, 934,  935, 933, 937},
				{964, 933, 966,  967, 933, 969},
				{996, 997,998, 999, 1000, 1001}
			}));

		gridDecoGroups.Add("AirRug1",decoTemplate.Factory(new int[4,8]
		  	{
				{900, 904, 901, 902, 903, 904, 901, 905},
				{932, 933, 933, 934, 935, 933, 933, 937},
				{964, 933, 933, 966, 967, 933, 933, 969},
				{996, 1000, 997, 998, 999, 1000, 997, 1001}
			}));

		gridDecoGroups.Add("AirRug2",decoTemplate.Factory(new int[6,4]
		  	{
				{900, 902, 903, 905},
				{964, 933, 933, 969},
				{932, 934, 935, 937},
				{964, 966, 967, 969},
				{932, 933, 933, 937},
				{996, 998,999, 1001}
			}));
		
		gridDecoGroups.Add("AirRug3",decoTemplate.Factory(new int[6,6]
		  	{
				{900, 904, 902, 903, 904, 905},
				{964, 933, 933, 933, 933, 969},
				{932, 933, 934,  935, 933, 937},
				{964, 933, 966,  967, 933, 969},
				{932, 933, 933, 933, 933, 937},
				{996, 1000, 998,999, 1000, 1001}
			}));
		
	}
}
