/// <summary>
/// Writes one of two 3-by-3 archway tile grids onto the WallDoodad layer of wall tiles, at least 12
/// units apart. Unlike the prefab arches it places tile IDs. It is rejected wherever pit terrain
/// lies within 2 steps or any of the four wall doodad layers is already set.
/// </summary>
public class EarthWallArchwayDecoration : Decoration
{
  public EarthWallArchwayDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    spawnChance = 0.15f;
    minDupeDistance = 12f;

    // The template gets only a layer matrix, so every cell of both 3-by-3 grids goes to
    // WallDoodad.
    var tilesetID = new TileSetIDGridDecoTemplate(null, null, 
        new [,] {{"WallDoodad", "WallDoodad", "WallDoodad"}, {"WallDoodad", "WallDoodad", "WallDoodad"}, 
          {"WallDoodad", "WallDoodad", "WallDoodad"}});
    gridDecoGroups.Add("WallArchway0", tilesetID.Factory(new int[,] {{212, 213, 214}, {244, 245, 246},
      {276, 277, 278}}));
    gridDecoGroups.Add("WallArchway1", tilesetID.Factory(new int[,] {{215, 216, 217}, {247, 248, 249},
      {279, 280, 281}}));

    placementTests.Add(TerrainTypeTest.Wall);
    placementTests.Add(new AdjTileTest((Tile t) => t.terrain != Tile.TerrainType.Pit, 
        MapOrdinalDirections.Everything, new OrdinalMagnitude(2)));
    placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
    placementTests.Add(HasDoodadTest.NoWallDoodad2SetTest);
    placementTests.Add(HasDoodadTest.NoWallDoodad3SetTest);
    placementTests.Add(HasDoodadTest.NoWallDoodad4SetTest);
  }
}
