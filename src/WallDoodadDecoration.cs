/// <summary>
/// Each decoration here does nothing except run a single auto-tiler over a fixed grid size.
/// WallDoodadDecoration and its two subclasses also require wall terrain. The NoTest classes derive
/// straight from Decoration and add no placement test of their own. Subclass constructors run after
/// the base one and overwrite its 1,1,1,1 dimensions.
/// </summary>
public class WallDoodadDecoration : Decoration
{
  public WallDoodadDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(1, 1, 1, 1);
    placementTests.Add(TerrainTypeTest.Wall);
    autoTilers.Add(AutoTiler.WallDoodad);
  }
}

/// <summary>
/// Inherits the wall test and the WallDoodad auto-tiler; only the dimensions change.
/// </summary>
public class WallDoodadDeco2x2 : WallDoodadDecoration
{
  public WallDoodadDeco2x2()
  {
    dimensions = new GridDimensions(2, 2, 2, 2);
  }
}

public class WallDoodadDeco2x3 : WallDoodadDecoration
{
  public WallDoodadDeco2x3()
  {
    dimensions = new GridDimensions(2, 2, 3, 3);
  }
}

/// <summary>
/// There is no wall test here, unlike WallDoodadDecoration, so only the base class's own rules
/// limit where the auto-tiler runs.
/// </summary>
public class WallDoodadDecoNoTest2x1 : Decoration
{
  public WallDoodadDecoNoTest2x1() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(2, 2, 1, 1);
    autoTilers.Add(AutoTiler.WallDoodad);
  }
}

public class WallDoodadDecoNoTest2x2 : Decoration
{
  public WallDoodadDecoNoTest2x2() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(2, 2, 2, 2);
    autoTilers.Add(AutoTiler.WallDoodad);
  }
}

public class WallDoodadDecoNoTest2x3 : Decoration
{
  public WallDoodadDecoNoTest2x3() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(2, 2, 3, 3);
    autoTilers.Add(AutoTiler.WallDoodad);
  }
}

public class WallDoodadDecoNoTest3x2 : Decoration
{
  public WallDoodadDecoNoTest3x2() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(3, 3, 2, 2);
    autoTilers.Add(AutoTiler.WallDoodad);
  }
}

public class WallDoodadDecoNoTest3x3 : Decoration
{
  public WallDoodadDecoNoTest3x3() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(3, 3, 3, 3);
    autoTilers.Add(AutoTiler.WallDoodad);
  }
}

/// <summary>
/// These last two run the WallDoodad3 auto-tiler instead of WallDoodad.
/// </summary>
public class WallDoodad3DecoNoTest3x4 : Decoration
{
  public WallDoodad3DecoNoTest3x4() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(3, 3, 4, 4);
    autoTilers.Add(AutoTiler.WallDoodad3);
  }
}

public class WallDoodad3DecoNoTest3x2 : Decoration
{
  public WallDoodad3DecoNoTest3x2() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(3, 3, 2, 2);
    autoTilers.Add(AutoTiler.WallDoodad3);
  }
}
