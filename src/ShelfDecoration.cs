/*
 * Configures a 3,3,3,3 shelf from the Shelf prefab with chance 0.1. Row 0 must be non-obstacle
 * floor with a wall to the north. The wall doodad tests pair conditionalRow 0 with a GreaterThan
 * comparison. After placement, three autotilers run: one is gated on row 0 with Equals, and two
 * are gated with GreaterThan and set the WallDoodad4 and WallDoodad3 names. Those names are the
 * ones painting and bench tests look for.
 */
using UnityEngine;

public class ShelfDecoration : Decoration
{
    public ShelfDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        // Assigned after the base constructor received SouthEast, so NorthEast is the value left
        // in direction.
        this.direction = MapOrdinalDirections.NorthEast;
        this.dimensions = new GridDimensions(3, 3, 3, 3);
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/Shelf.prefab");
        this.spawnChance = 0.1f;
        this.spawnPrefab = true;
        this.prefabWorldOffsetX = 1.5f;
        this.prefabWorldOffsetY = 1f;
        // Built from the shared TerrainTypeTest.Floor rather than added directly, so
        // conditionalRow 0 is set on a new instance instead of on the shared static one.
        this.placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor)
        {
            conditionalRow = 0
        });
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallNorth)
        {
            conditionalRow = 0
        });
        this.placementTests.Add(new ObstacleTest(ObstacleTest.IsNotObstacleTest)
        {
            conditionalRow = 0
        });
        this.placementTests.Add(HasDoodadTest.NoFloorSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        // These copies set comparisonType to GreaterThan alongside conditionalRow 0, while the
        // row-0 tests above set no comparisonType.
        this.placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodad4SetTest)
        {
            conditionalRow = 0,
            comparisonType = IntComparisonType.GreaterThan
        });
        this.placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodad3SetTest)
        {
            conditionalRow = 0,
            comparisonType = IntComparisonType.GreaterThan
        });
        this.placementTests.Add(ConnectionTypeTest.None);
        AutoTiler autoTiler1 = new AutoTiler(null, null, null, false, true, null, string.Empty, false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
        // This row test keeps the Equals passed to its constructor, tying the first autotiler to
        // row 0.
        autoTiler1.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        this.autoTilers.Add(autoTiler1);
        AutoTiler autoTiler2 = new AutoTiler(null, null, null, true, false, null, "WallDoodad4", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
        // Object initializers run after the constructor, so whatever Equals set is replaced and
        // this row test ends with GreaterThan.
        autoTiler2.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals)
        {
            comparisonType = IntComparisonType.GreaterThan
        });
        this.autoTilers.Add(autoTiler2);
        AutoTiler autoTiler3 = new AutoTiler(null, null, null, true, false, null, "WallDoodad3", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
        autoTiler3.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals)
        {
            comparisonType = IntComparisonType.GreaterThan
        });
        this.autoTilers.Add(autoTiler3);
    }
}
