/// <summary>
/// Runs four auto-tilers over a fixed grid: WallDoodad, WallDoodad2, WallDoodad3, and one that
/// marks WallDoodad4 as having a doodad. It has no placement tests or tile groups. Subclasses
/// overwrite only the dimensions, because this constructor runs first and has already added the
/// auto-tilers.
/// </summary>
public class WallDoodadAllDeco : Decoration
{
  public WallDoodadAllDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(1, 1, 1, 1);
    autoTilers.Add(AutoTiler.WallDoodad);
    autoTilers.Add(AutoTiler.WallDoodad2);
    autoTilers.Add(AutoTiler.WallDoodad3);
    autoTilers.Add(AutoTiler.MarkWallDoodad4AsHasDoodad);
  }
}

// Specific deco classes below are for different tileset dimensions

public class WallDoodadAllDeco2x2 : WallDoodadAllDeco
{
  /// <summary>
  /// The subclasses inherit all four auto-tilers and only replace the 1,1,1,1 dimensions.
  /// </summary>
  public WallDoodadAllDeco2x2()
  {
    dimensions = new GridDimensions(2, 2, 2, 2);
  }
}

public class WallDoodadAllDeco3x2 : WallDoodadAllDeco
{
  public WallDoodadAllDeco3x2()
  {
    dimensions = new GridDimensions(3, 3, 2, 2);
  }
}

public class WallDoodadAllDeco3x3 : WallDoodadAllDeco
{
  public WallDoodadAllDeco3x3()
  {
    dimensions = new GridDimensions(3, 3, 3, 3);
  }
}

public class WallDoodadAllDeco3x1 : WallDoodadAllDeco
{
  public WallDoodadAllDeco3x1()
  {
    dimensions = new GridDimensions(3, 3, 1, 1);
  }
}
