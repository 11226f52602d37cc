/// <summary>
/// Places a single-tile explosive barrel with spawn chance 0.08 and duplicate distance 4. The tile
/// must be floor with none of the three floor doodad flags and no obstacle, connection or enemy. It
/// also needs floor all around and must pass NoPitSurround2. It marks only the first floor doodad
/// flag, whereas DoodadAgainstWallDecoration marks all three.
/// </summary>
public class ExplosiveBarrelDeco : Decoration
{
    public ExplosiveBarrelDeco()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(1, 1, 1, 1);
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/ExplosiveBarrel.prefab");
        this.spawnChance = 0.08f;
        this.spawnPrefab = true;
        this.minDupeDistance = 4f;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 1f;
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(AdjTileTest.NoPitSurround2);
        this.placementTests.Add(AdjTileTest.FloorSurround);
        this.placementTests.Add(HasEnemyTest.NoEnemyTest);
        this.autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
    }
}
