/// <summary>
/// Base for one-tile props set against a wall on plain floor with no doorway, obstacle or enemy on
/// it.
/// </summary>
public class DoodadAgainstWallDecoration : Decoration
{
    public DoodadAgainstWallDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(1, 1, 1, 1);
        this.placementTests.Add((TileGridTest)AdjTileTest.AgainstWall);
        this.placementTests.Add((TileGridTest)ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add((TileGridTest)TerrainTypeTest.Floor);
        this.placementTests.Add((TileGridTest)HasEnemyTest.NoEnemyTest);
        this.placementTests.Add((TileGridTest)ConnectionTypeTest.None);
        // All three floor doodad layers are marked, so no later floor decoration lands on this
        // tile.
        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodad2AsHasDoodad);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodad3AsHasDoodad);
    }
}
