/// <summary>
/// Spawns the WallTorch prefab in the WallLightSource group on wall tiles with no doodad in any of
/// the four wall layers, wall east and west, and floor south of row 0. Two untested WallDoodad3 and
/// WallDoodad4 auto-tilers go with it.
/// </summary>
public class WallTorchDecoration : Decoration
{
    public WallTorchDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        dimensions = new GridDimensions(3, 3, 1, 1);
        // Overrides the SouthEast passed to the base constructor, making this the only class in
        // these files that sets direction.
        direction = MapOrdinalDirections.NorthEast;

        spawnChance = 0.02f;
        
        spawnPrefab = true;
        prefabWorldOffsetX = 0.5f;
        prefabWorldOffsetY = -0.5f;
        minDupeDistance = 5;
        globalSpawnGroup = "WallLightSource";
        prefab = WallTorch.Prefab;

        placementTests.Add(TerrainTypeTest.Wall);
        placementTests.Add(HasDoodadTest.NoWallDoodad4SetTest);
        placementTests.Add(HasDoodadTest.NoWallDoodad3SetTest);
        placementTests.Add(HasDoodadTest.NoWallDoodad2SetTest);
        placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
        placementTests.Add(AdjTileTest.WallEast);
        placementTests.Add(AdjTileTest.WallWest);
        placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Floor, MapOrdinalDirections.South) { conditionalRow = 0 });     

        AutoTiler wallDoodad3 = new AutoTiler(tileSetName: "WallDoodad3");            
        autoTilers.Add(wallDoodad3);

        AutoTiler wallDoodad4 = new AutoTiler(tileSetName: "WallDoodad4");
        autoTilers.Add(wallDoodad4);
    }
}
