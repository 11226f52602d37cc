/// <summary>
/// Base for single-tile doodads against a wall. Placement needs the AgainstWall adjacency and a
/// floor tile with no obstacle, enemy or connection. Placing it marks all three floor doodad flags.
/// </summary>
public class DoodadAgainstWallDecoration : Decoration
{
    public DoodadAgainstWallDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(1, 1, 1, 1);
        this.placementTests.Add(AdjTileTest.AgainstWall);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(HasEnemyTest.NoEnemyTest);
        this.placementTests.Add(ConnectionTypeTest.None);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodad2AsHasDoodad);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodad3AsHasDoodad);
    }
}
