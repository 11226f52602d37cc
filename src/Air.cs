/// <summary>
/// Configures tile-map decorations: every class sets fields inherited from Decoration or another
/// decoration base in its constructor. These fields include spawn chance, minimum duplicate
/// distance, global spawn group, prefab and world offset, grid dimensions, tile-ID or doodad grids,
/// placement tests and auto-tilers. Placement tests and auto-tilers are appended to lists, and grid
/// groups are added under string keys. Because a parent constructor runs before its child's,
/// numbered subclasses inherit the parent's tests and decoTemplate before adding their own group.
/// AirWindmillDeco and BenchHorStoneDeco cache their prefab in a static field loaded on first
/// access; the other classes call ChaosBundle.Get in each constructor.
/// </summary>
public class AirTopLeftSideWallDeco : AirTopSideWallDeco
{
  /// <summary>
  /// Adds the left-wall row-0 test and the not-bottom-left test. It then adds one auto-tiler, which
  /// the right-side counterpart does not add.
  /// </summary>
  public AirTopLeftSideWallDeco()
  {
    placementTests.Add(OverlayTypeTest.TopLeftWallRow0);
    placementTests.Add(OverlayTypeTest.NotBottomLeftWall);
    // The nullable terrain argument is null. The object initializer then replaces the layer list
    // with the single name "Overlay" and sets flipX, after the constructor has run.
    autoTilers.Add(new AutoTiler(null, null, null, false, false, null, string.Empty, false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?())
    {
      tileLayerNames = new string[1]{ "Overlay" },
      flipX = true
    });
  }
}

/// <summary>
/// The numbered variants differ only in how tall their one-column ID grid is: 1 has two rows, 2 has
/// three, 3 has four and Full has five. Each starts with 0 and appends 705, 737, 769 and 801 in
/// turn, each 32 above the last. Every longer grid therefore begins with the shorter one.
/// </summary>
public class AirTopLeftSideWallDeco1 : AirTopLeftSideWallDeco
{
  public AirTopLeftSideWallDeco1()
  {
    // decoTemplate is inherited and not assigned in this file. The key repeats the class name, and
    // the trailing Factory arguments are null, including the empty bool?.
    this.gridDecoGroups.Add("AirTopLeftSideWallDeco1", this.decoTemplate.Factory(new int[2, 1]{ { 0 }, { 705 } }, "Overlay", null, null, new bool?()));
  }
}

public class AirTopLeftSideWallDeco2 : AirTopLeftSideWallDeco
{
  public AirTopLeftSideWallDeco2()
  {
    this.gridDecoGroups.Add("AirTopLeftSideWallDeco2", this.decoTemplate.Factory(new int[3, 1]{ { 0 }, { 705 }, { 737 } }, "Overlay", null, null, new bool?()));
  }
}

public class AirTopLeftSideWallDeco3 : AirTopLeftSideWallDeco
{
  public AirTopLeftSideWallDeco3()
  {
    this.gridDecoGroups.Add("AirTopLeftSideWallDeco3", this.decoTemplate.Factory(new int[4, 1]{ { 0 }, { 705 }, { 737 }, { 769 } }, "Overlay", null, null, new bool?()));
  }
}

public class AirTopLeftSideWallDecoFull : AirTopLeftSideWallDeco
{
  public AirTopLeftSideWallDecoFull()
  {
    this.gridDecoGroups.Add("AirTopLeftSideWallDecoFull", this.decoTemplate.Factory(new int[5, 1]{ { 0 }, { 705 }, { 737 }, { 769 }, { 801 } }, "Overlay", null, null, new bool?()));
  }
}

/// <summary>
/// Adds the right-side equivalents of the left parent's two tests. It adds no auto-tiler, so its
/// numbered subclasses get no flipped overlay tiler from this file.
/// </summary>
public class AirTopRightSideWallDeco : AirTopSideWallDeco
{
  public AirTopRightSideWallDeco()
  {
    this.placementTests.Add(OverlayTypeTest.TopRightWallRow0);
    this.placementTests.Add(OverlayTypeTest.NotBottomRightWall);
  }
}

public class AirTopRightSideWallDeco1 : AirTopRightSideWallDeco
{
  public AirTopRightSideWallDeco1()
  {
    // Uses the same ID column as AirTopLeftSideWallDeco1. Only the key and the inherited placement
    // tests differ.
    this.gridDecoGroups.Add("AirTopRightSideWallDeco1", this.decoTemplate.Factory(new int[2, 1]{ { 0 }, { 705 } }, "Overlay", null, null, new bool?()));
  }
}

public class AirTopRightSideWallDeco2 : AirTopRightSideWallDeco
{
  public AirTopRightSideWallDeco2()
  {
    this.gridDecoGroups.Add("AirTopRightSideWallDeco2", this.decoTemplate.Factory(new int[3, 1]{ { 0 }, { 705 }, { 737 } }, "Overlay", null, null, new bool?()));
  }
}

public class AirTopRightSideWallDeco3 : AirTopRightSideWallDeco
{
  public AirTopRightSideWallDeco3()
  {
    this.gridDecoGroups.Add("AirTopRightSideWallDeco3", this.decoTemplate.Factory(new int[4, 1]{ { 0 }, { 705 }, { 737 }, { 769 } }, "Overlay", null, null, new bool?()));
  }
}

public class AirTopRightSideWallDecoFull : AirTopRightSideWallDeco
{
  public AirTopRightSideWallDecoFull()
  {
    this.gridDecoGroups.Add("AirTopRightSideWallDecoFull", this.decoTemplate.Factory(new int[5, 1]{ { 0 }, { 705 }, { 737 }, { 769 }, { 801 } }, "Overlay", null, null, new bool?()));
  }
}

/// <summary>
/// Places a floor prefab against a north wall, at spawn chance 0.1 and offset (0.5, 1.5), and
/// reserves FloorDoodad on two stacked cells.
/// </summary>
public class AirTrainingDummyDeco : Decoration
{
  public AirTrainingDummyDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirTrainingDummy.prefab");
    this.spawnChance = 0.1f;
    this.spawnPrefab = true;
    this.prefabWorldOffsetX = 0.5f;
    this.prefabWorldOffsetY = 1.5f;
    this.minDupeDistance = 2f;
    // The key "ArmorDisplayDeco" is also used by BronzeBustDeco. The bool grid is newly allocated,
    // so both cells are false, and both string cells name "FloorDoodad".
    this.gridDecoGroups.Add("ArmorDisplayDeco", new HasDoodadGridDecorator(new bool[2, 1], string.Empty, new string[2, 1] { { "FloorDoodad" }, { "FloorDoodad" } }, true, false));
    this.placementTests.Add(TerrainTypeTest.Floor);
    this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
    this.placementTests.Add(ConnectionTypeTest.None);
    // Unlike ArcheryTargetDeco, this uses the row-0 form of the north-wall test and does not add
    // the FloorDoodad2 check.
    this.placementTests.Add(AdjTileTest.WallNorthRow0);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    this.placementTests.Add(HasEnemyTest.NoEnemyTest);
    this.placementTests.Add(RoomStubTest.NotHallway);
  }
}

/// <summary>
/// Holds the trap-door settings shared by subclasses: tests, two auto-tilers and a FloorDoodad
/// template. It adds no grid group itself; AirTrapDoorDecoSmall supplies the tile block.
/// </summary>
public class AirTrapDoorDeco : Decoration
{
  /// <summary>
  /// Created in the constructor for the "FloorDoodad" layer and kept protected, so subclasses can
  /// call Factory on it after the base constructor returns.
  /// </summary>
  protected TileSetIDGridDecoTemplate decoTemplate;

  public AirTrapDoorDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // This value is above 1. AirTrapDoorDecoSmall overwrites it with 0.015f, because the subclass
    // constructor body runs after this one.
    this.spawnChance = 1.01f;
    this.minDupeDistance = 20f;
    // Joins the "AirFloorDoodadLarge" group, which any other decoration naming the same string
    // would share.
    this.globalSpawnGroup = "AirFloorDoodadLarge";
    this.decoTemplate = new TileSetIDGridDecoTemplate("FloorDoodad", null, null, new bool?());
    this.placementTests.Add(TerrainTypeTest.Floor);
    // FloorSurround and NoPitSurround2 both inspect neighbours. The three HasDoodadTest statics
    // that follow check the Floor, FloorDoodad and FloorDoodad2 slots of the cell.
    this.placementTests.Add(AdjTileTest.FloorSurround);
    this.placementTests.Add(HasDoodadTest.NoFloorSetTest);
    this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
    this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    this.placementTests.Add(PathTypeTest.None);
    this.placementTests.Add(ConnectionTypeTest.None);
    // The two auto-tilers differ only in their layer name. The FloorDoodad2 tiler is added first,
    // so it comes before FloorDoodad in the list.
    AutoTiler autoTiler1 = new AutoTiler(null, null, null, true, false, null, "FloorDoodad2", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
    AutoTiler autoTiler2 = new AutoTiler(null, null, null, true, false, null, "FloorDoodad", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
    this.autoTilers.Add(autoTiler1);
    this.autoTilers.Add(autoTiler2);
  }
}

/// <summary>
/// Supplies a 3×3 ID block. Each row is 32 above the one before (689, 721, 753 in the first
/// column), and each column is one above its left neighbour.
/// </summary>
public class AirTrapDoorDecoSmall : AirTrapDoorDeco
{
  public AirTrapDoorDecoSmall()
  {
    this.spawnChance = 0.015f;
    this.gridDecoGroups.Add("AirTrapDoorDeco0", this.decoTemplate.Factory(new int[3, 3]
    {
      {
        689,
        690,
        691
      },
      {
        721,
        722,
        723
      },
      {
        753,
        754,
        755
      }
    }, null, null, null, new bool?()));
  }
}

/// <summary>
/// Places a 3×3 wall prefab at zero offset, at spawn chance 0.5 and at least 6 apart, and reserves
/// WallDoodad3 on all nine cells.
/// </summary>
public class AirWallArchDeco : Decoration
{
  public AirWallArchDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // All four values are 3, matching the 3×3 doodad grid added below.
    this.dimensions = new GridDimensions(3, 3, 3, 3);
    this.spawnPrefab = true;
    this.spawnChance = 0.5f;
    this.minDupeDistance = 6f;
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirWallArch.prefab");
    this.prefabWorldOffsetX = 0.0f;
    this.prefabWorldOffsetY = 0.0f;
    this.gridDecoGroups.Add("AirWallArch0", new HasDoodadGridDecorator(new bool[3, 3], string.Empty, new string[3, 3] { { "WallDoodad3", "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3", "WallDoodad3" } }, true, false));
    // conditionalRows applies the east-wall and west-wall checks to each of rows 0, 1 and 2, not
    // to a single row.
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(TerrainTypeTest.Wall);
    this.placementTests.Add(TerrainTypeTest.NotPit);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    // Only on row 0, the lambda looks north with magnitude 3 for a tile whose overlay is anything
    // other than None.
    this.placementTests.Add(new AdjTileTest(t => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(3), null, false)
    {
        conditionalRow = 0
    });
    // The three HasDoodadTests, each restricted to rows 0–2, cover the WallDoodad3, WallDoodad2
    // and WallDoodad layers in that order.
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3")
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2")
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad")
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
  }
}

/// <summary>
/// Base for the stacked wall overlays: spawn chance 1, no duplicate distance, a shared template and
/// one row-0 overlay test. The numbered subclasses each add three column variants.
/// </summary>
public class AirWallDeco : Decoration
{
  protected TileSetIDGridDecoTemplate decoTemplate;

  public AirWallDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.spawnChance = 1f;
    this.minDupeDistance = 0.0f;
    // The only template in this file built with a tile-set name ("AirTileSet") and a non-null bool
    // (false).
    this.decoTemplate = new TileSetIDGridDecoTemplate("Overlay", "AirTileSet", null, new bool?(false));
    // The initializer sets conditionalRow and comparisonType on the newly built OverlayTypeTest.
    // It does not assign them to the shared OverlayTypeTest.Complete field.
    this.placementTests.Add(new OverlayTypeTest(OverlayTypeTest.Complete)
    {
        conditionalRow = 0,
        comparisonType = IntComparisonType.GreaterThan
    });
  }
}

/// <summary>
/// Each variant k (0–2) is a six-row column: 0, 35+k, 67+k, then 69, 70 or 66, then 546+k and
/// 578+k. For example, variant 1 reads 0, 36, 68, 70, 547, 579.
/// </summary>
public class AirWallDecoFull : AirWallDeco
{
  public AirWallDecoFull()
  {
    this.gridDecoGroups.Add("AirWallDecoFull0", this.decoTemplate.Factory(new int[6, 1]
    {
      {
        0
      },
      {
        35
      },
      {
        67
      },
      {
        69
      },
      {
        546
      },
      {
        578
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDecoFull1", this.decoTemplate.Factory(new int[6, 1]
    {
      {
        0
      },
      {
        36
      },
      {
        68
      },
      {
        70
      },
      {
        547
      },
      {
        579
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDecoFull2", this.decoTemplate.Factory(new int[6, 1]
    {
      {
        0
      },
      {
        37
      },
      {
        69
      },
      {
        66
      },
      {
        548
      },
      {
        580
      }
    }, null, null, null, new bool?()));
  }
}

/// <summary>
/// These columns are the AirWallDecoFull columns without their last row, so variant 0 ends at 546.
/// </summary>
public class AirWallDeco4 : AirWallDeco
{
  public AirWallDeco4()
  {
    this.gridDecoGroups.Add("AirWallDeco4_0", this.decoTemplate.Factory(new int[5, 1]
    {
      {
        0
      },
      {
        35
      },
      {
        67
      },
      {
        69
      },
      {
        546
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco4_1", this.decoTemplate.Factory(new int[5, 1]
    {
      {
        0
      },
      {
        36
      },
      {
        68
      },
      {
        70
      },
      {
        547
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco4_2", this.decoTemplate.Factory(new int[5, 1]
    {
      {
        0
      },
      {
        37
      },
      {
        69
      },
      {
        66
      },
      {
        548
      }
    }, null, null, null, new bool?()));
  }
}

/// <summary>
/// Uses the first four rows of each Full column; for example, variant 2 is 0, 37, 69, 66.
/// </summary>
public class AirWallDeco3 : AirWallDeco
{
  public AirWallDeco3()
  {
    this.gridDecoGroups.Add("AirWallDeco3_0", this.decoTemplate.Factory(new int[4, 1]
    {
      {
        0
      },
      {
        35
      },
      {
        67
      },
      {
        69
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco3_1", this.decoTemplate.Factory(new int[4, 1]
    {
      {
        0
      },
      {
        36
      },
      {
        68
      },
      {
        70
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco3_2", this.decoTemplate.Factory(new int[4, 1]
    {
      {
        0
      },
      {
        37
      },
      {
        69
      },
      {
        66
      }
    }, null, null, null, new bool?()));
  }
}

/// <summary>
/// Uses the first three rows of each Full column. Here variant 2 ends at 69, the same ID that
/// appears as variant 0's fourth row.
/// </summary>
public class AirWallDeco2 : AirWallDeco
{
  public AirWallDeco2()
  {
    this.gridDecoGroups.Add("AirWallDeco2_0", this.decoTemplate.Factory(new int[3, 1]
    {
      {
        0
      },
      {
        35
      },
      {
        67
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco2_1", this.decoTemplate.Factory(new int[3, 1]
    {
      {
        0
      },
      {
        36
      },
      {
        68
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco2_2", this.decoTemplate.Factory(new int[3, 1]
    {
      {
        0
      },
      {
        37
      },
      {
        69
      }
    }, null, null, null, new bool?()));
  }
}

/// <summary>
/// Uses the first two rows: 0 followed by 35, 36 or 37.
/// </summary>
public class AirWallDeco1 : AirWallDeco
{
  public AirWallDeco1()
  {
    this.gridDecoGroups.Add("AirWallDeco1_0", this.decoTemplate.Factory(new int[2, 1]
    {
      {
        0
      },
      {
        35
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco1_1", this.decoTemplate.Factory(new int[2, 1]
    {
      {
        0
      },
      {
        36
      }
    }, null, null, null, new bool?()));
    this.gridDecoGroups.Add("AirWallDeco1_2", this.decoTemplate.Factory(new int[2, 1]
    {
      {
        0
      },
      {
        37
      }
    }, null, null, null, new bool?()));
  }
}

/// <summary>
/// Adds a five-row pillar column, 19 to 147 in steps of 32, built from the template that
/// WallPillarDecoration supplies. It joins the "AirPillars" group with a duplicate distance of 4.
/// </summary>
public class AirWallPillarDeco : WallPillarDecoration
{
  public AirWallPillarDeco()
  {
    this.minDupeDistance = 4f;
    this.globalSpawnGroup = "AirPillars";
    this.gridDecoGroups.Add("WallPillar2", this.decoTemplate.Factory(new int[5, 1]
    {
      {
        19
      },
      {
        51
      },
      {
        83
      },
      {
        115
      },
      {
        147
      }
    }, null, null, null, new bool?()));
  }
}

public class AirWindmillDeco : Decoration
{
  /// <summary>
  /// A static cache shared by every instance, filled by the Prefab getter.
  /// </summary>
  private static UnityEngine.GameObject _prefab;

  public AirWindmillDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // Sets the footprint with four values, 3, 3, 2 and 2. This class adds no grid group.
    this.dimensions = new GridDimensions(3, 3, 2, 2);
    this.spawnChance = 0.2f;
    this.minDupeDistance = 4f;
    this.globalSpawnGroup = "AirWindmill";
    this.spawnPrefab = true;
    this.prefabRowOffset = 0;
    // Reads through the property, so the first construction loads the asset and later
    // constructions reuse the cached object.
    this.prefab = AirWindmillDeco.Prefab;
    this.prefabWorldOffsetX = 0.0f;
    this.prefabWorldOffsetY = 0.0f;
    this.placementTests.Add(TerrainTypeTest.Wall);
    // Unlike the window classes, these doodad and wall-neighbour tests carry no conditionalRows.
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast));
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest));
    // One auto-tiler for each wall doodad layer, added in the order WallDoodad, WallDoodad2,
    // WallDoodad3.
    AutoTiler autoTiler1 = new AutoTiler(null, null, null, true, false, null, "WallDoodad", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
    AutoTiler autoTiler2 = new AutoTiler(null, null, null, true, false, null, "WallDoodad2", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
    AutoTiler autoTiler3 = new AutoTiler(null, null, null, true, false, null, "WallDoodad3", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
    this.autoTilers.Add(autoTiler1);
    this.autoTilers.Add(autoTiler2);
    this.autoTilers.Add(autoTiler3);
  }

  public static UnityEngine.GameObject Prefab
  {
    get
    {
      // UnityEngine.Object overloads ==, so a destroyed prefab also compares as null here. In that
      // case the getter reloads it, just as it does on first access.
      if (_prefab == null)
        AirWindmillDeco._prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirWindmill.prefab");
      return AirWindmillDeco._prefab;
    }
  }
}

/// <summary>
/// Places a wall window prefab, reserves WallDoodad3 on a 3×2 all-true grid, and adds a "Wall"
/// auto-tiler.
/// </summary>
public class AirWindowDeco : Decoration
{
  public AirWindowDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirWindow.prefab");
    this.spawnChance = 0.8f;
    this.spawnPrefab = true;
    this.prefabWorldOffsetX = 0.0f;
    this.prefabWorldOffsetY = 0.0f;
    this.minDupeDistance = 2f;
    // AirWindowLargeDeco uses the same group string, so both window sizes belong to one global
    // spawn group.
    this.globalSpawnGroup = "AirWindow";
    this.gridDecoGroups.Add("AirWindow", new HasDoodadGridDecorator(new bool[3, 2] { { true, true }, { true, true }, { true, true } }, string.Empty, new string[3, 2] { { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3" } }, false, false));
    this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
    this.placementTests.Add(AdjTileTest.NoConnectionSouth);
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(TerrainTypeTest.NotPit);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    this.placementTests.Add(AdjTileTest.NoObstacleSouth3);
    // The floor-to-the-south check applies only to row 2, the last of the three rows that the wall
    // tests cover.
    this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth)
    {
        conditionalRow = 2
    });
    this.placementTests.Add(new AdjTileTest(t => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(3), null, false)
    {
        conditionalRow = 0
    });
    // Passes a one-element int array and the "Wall" layer name. The remaining arguments match the
    // other auto-tilers in this file, except that the fourth is false.
    this.autoTilers.Add(new AutoTiler(new int[1]{ 1024 }, null, null, false, false, null, "Wall", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?()));
  }
}

/// <summary>
/// Matches AirWindowDeco except for its prefab, its spawn chance (0.7 instead of 0.8) and its 3×3
/// reserved grid.
/// </summary>
public class AirWindowLargeDeco : Decoration
{
  public AirWindowLargeDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirWindowLarge.prefab");
    this.spawnChance = 0.7f;
    this.spawnPrefab = true;
    this.prefabWorldOffsetX = 0.0f;
    this.prefabWorldOffsetY = 0.0f;
    this.minDupeDistance = 2f;
    this.globalSpawnGroup = "AirWindow";
    this.gridDecoGroups.Add("AirWindowLarge", new HasDoodadGridDecorator(new bool[3, 3] { { true, true, true }, { true, true, true }, { true, true, true } }, string.Empty, new string[3, 3] { { "WallDoodad3", "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3", "WallDoodad3" }, { "WallDoodad3", "WallDoodad3", "WallDoodad3" } }, false, false));
    this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
    this.placementTests.Add(AdjTileTest.NoConnectionSouth);
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(TerrainTypeTest.NotPit);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    this.placementTests.Add(AdjTileTest.NoObstacleSouth3);
    this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth)
    {
        conditionalRow = 2
    });
    this.placementTests.Add(new AdjTileTest(t => t.overlay != Tile.OverlayType.None, MapOrdinalDirections.North, new OrdinalMagnitude(3), null, false)
    {
        conditionalRow = 0
    });
    this.autoTilers.Add(new AutoTiler(new int[1]{ 1024 }, null, null, false, false, null, "Wall", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?()));
  }
}

/// <summary>
/// Places a floor prefab beside a north wall with a Y offset of 1, and reserves FloorDoodad on a
/// one-row, two-column grid.
/// </summary>
public class ArcheryTargetDeco : Decoration
{
  public ArcheryTargetDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/ArcheryTarget.prefab");
    this.spawnChance = 0.1f;
    this.spawnPrefab = true;
    this.prefabWorldOffsetX = 0.0f;
    this.prefabWorldOffsetY = 1f;
    this.minDupeDistance = 2f;
    this.gridDecoGroups.Add("ArcheryTargetDeco", new HasDoodadGridDecorator(new bool[1, 2], string.Empty, new string[1, 2] { { "FloorDoodad", "FloorDoodad" } }, true, false));
    this.placementTests.Add(TerrainTypeTest.Floor);
    this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
    this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
    this.placementTests.Add(ConnectionTypeTest.None);
    // Uses the plain WallNorth test, not the row-0 form that AirTrainingDummyDeco uses.
    this.placementTests.Add(AdjTileTest.WallNorth);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    this.placementTests.Add(HasEnemyTest.NoEnemyTest);
    this.placementTests.Add(RoomStubTest.NotHallway);
  }
}

/// <summary>
/// Changes only the prefab and the spawn chance (0.25). Everything else comes from
/// BenchHorDecoration's constructor, which runs first.
/// </summary>
public class BenchHorStoneDeco : BenchHorDecoration
{
  private static UnityEngine.GameObject _benchHorStonePrefab;

  public BenchHorStoneDeco()
  {
    this.prefab = BenchHorStoneDeco.BenchHorStonePrefab;
    this.spawnChance = 0.25f;
  }

  public static UnityEngine.GameObject BenchHorStonePrefab
  {
    get
    {
      // Loads the prefab lazily. Unity's null comparison also triggers a reload if the cached
      // asset has been destroyed.
      if (_benchHorStonePrefab == null)
        BenchHorStoneDeco._benchHorStonePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/BenchHorStone.prefab");
      return BenchHorStoneDeco._benchHorStonePrefab;
    }
  }
}

/// <summary>
/// Spans two stacked cells: the wall cell above, with WallDoodad reserved, and the floor cell
/// below, with FloorDoodad reserved.
/// </summary>
public class BronzeBustDeco : Decoration
{
  public BronzeBustDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // The values 2, 2, 1 and 1 match the two-row, one-column doodad grid.
    this.dimensions = new GridDimensions(2, 2, 1, 1);
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/BronzeBust.prefab");
    this.spawnChance = 0.12f;
    this.spawnPrefab = true;
    this.prefabWorldOffsetX = 0.5f;
    this.prefabWorldOffsetY = 2f;
    this.minDupeDistance = 4f;
    this.gridDecoGroups.Add("ArmorDisplayDeco", new HasDoodadGridDecorator(new bool[2, 1], string.Empty, new string[2, 1] { { "WallDoodad" }, { "FloorDoodad" } }, true, false));
    // Restricts wall terrain to row 0 and floor terrain to row 1, matching the
    // WallDoodad-over-FloorDoodad grid.
    this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall)
    {
        conditionalRow = 0
    });
    this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor)
    {
        conditionalRow = 1
    });
    this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    this.placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
    this.placementTests.Add(HasDoodadTest.NoWallDoodad2SetTest);
    this.placementTests.Add(HasDoodadTest.NoWallDoodad3SetTest);
    this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
    this.placementTests.Add(ConnectionTypeTest.None);
    this.placementTests.Add(HasEnemyTest.NoEnemyTest);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    // The row-0 forms check the east and west neighbours of the upper (wall) cell.
    this.placementTests.Add(AdjTileTest.WallEastRow0);
    this.placementTests.Add(AdjTileTest.WallWestRow0);
    this.placementTests.Add(AdjTileTest.NoObstacleSurround);
  }
}

/// <summary>
/// Both pot classes load the same prefab path in each constructor, with no static cache.
/// </summary>
public class PotFancyHorDecoration : PotHorDecoration
{
  public PotFancyHorDecoration()
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/PotFancy.prefab");
  }
}

public class PotFancyVertDecoration : PotVertDecoration
{
  public PotFancyVertDecoration()
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/PotFancy.prefab");
  }
}

/// <summary>
/// Follows the window tests except that there is no south-connection test and no north-overlay
/// test. It reserves WallDoodad rather than WallDoodad3 and adds no auto-tiler.
/// </summary>
public class AirArrowCaseDeco : Decoration
{
  public AirArrowCaseDeco()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirArrowCase.prefab");
    this.spawnChance = 0.3f;
    this.spawnPrefab = true;
    this.prefabWorldOffsetX = 0.0f;
    this.prefabWorldOffsetY = 0.0f;
    this.minDupeDistance = 4f;
    this.gridDecoGroups.Add("AirArrowBase", new HasDoodadGridDecorator(new bool[3, 2] { { true, true }, { true, true }, { true, true } }, string.Empty, new string[3, 2] { { "WallDoodad", "WallDoodad" }, { "WallDoodad", "WallDoodad" }, { "WallDoodad", "WallDoodad" } }, false, false));
    this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
    this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest)
    {
        conditionalRows = new int[3] { 0, 1, 2 }
    });
    this.placementTests.Add(TerrainTypeTest.NotPit);
    this.placementTests.Add(AdjTileTest.NoPitSurround2);
    this.placementTests.Add(AdjTileTest.NoObstacleSouth3);
    this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth)
    {
        conditionalRow = 2
    });
  }
}

public class ArchwayDecoration : Decoration
{
  public ArchwayDecoration()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // The values 5, 5, 6 and 6 match the five-row, six-column doodad grid.
    this.dimensions = new GridDimensions(5, 5, 6, 6);
    // This is the only decoration in this file that sets priority.
    this.priority = 10;
    this.spawnChance = 0.4f;
    this.spawnPrefab = true;
    this.minDupeDistance = 1f;
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/Archway.prefab");
    this.prefabWorldOffsetX = 3f;
    this.prefabWorldOffsetY = 5f;
    // Columns 0 and 5 reserve OverlayDoodad in rows 0–1 and WallDoodad in rows 2–4. Columns 1–4
    // are "Ignore" in every row.
    this.gridDecoGroups.Add("ArchwayDoodads", new HasDoodadGridDecorator(new bool[5, 6], string.Empty, new string[5, 6] { { "OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad" }, { "OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad" }, { "WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad" }, { "WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad" }, { "WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad" } }, true, false));
    // Requires wall terrain exactly on the edge cells that the grid marks WallDoodad, which are
    // rows 2–4 of columns 0 and 5.
    this.placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall)
    {
        conditionalRows = new int[3] { 2, 3, 4 },
        conditionalCols = new int[2] { 0, 5 }
    });
    // Sets no row restriction, so all five rows of inner columns 1–4 must be floor.
    this.placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor)
    {
        conditionalCols = new int[4] { 1, 2, 3, 4 }
    });
    // Passes -1, which lies outside the grid's row range of 0–4.
    this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth)
    {
        conditionalRow = -1
    });
    // Checks the same edge cells as the wall test for the absence of a wall doodad.
    this.placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodadSetTest)
    {
        conditionalRows = new int[3] { 2, 3, 4 },
        conditionalCols = new int[2] { 0, 5 }
    });
    this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
  }
}

/// <summary>
/// Places a wall banner at spawn chance 0.04 and prefab offset (1, 3), in the "Banner" group.
/// </summary>
public class BannerDecoration : Decoration
{
  public BannerDecoration()
    : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    this.dimensions = new GridDimensions(3, 3, 2, 2);
    this.spawnChance = 0.04f;
    this.spawnPrefab = true;
    this.minDupeDistance = 2f;
    this.globalSpawnGroup = "Banner";
    this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/Banner.prefab");
    this.prefabWorldOffsetX = 1f;
    this.prefabWorldOffsetY = 3f;
    this.placementTests.Add(TerrainTypeTest.Wall);
    this.placementTests.Add(HasDoodadTest.NoWallDoodad3SetTest);
    this.placementTests.Add(HasDoodadTest.NoWallDoodad2SetTest);
    this.placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
    this.placementTests.Add(AdjTileTest.WallEast);
    this.placementTests.Add(AdjTileTest.WallWest);
    // Adds a single auto-tiler, on the WallDoodad3 layer, which is also the first doodad layer
    // this class tests.
    AutoTiler autoTiler = new AutoTiler(null, null, null, true, false, null, "WallDoodad3", false, string.Empty, false, false, 1f, 1f, new Tile.TerrainType?());
    this.autoTilers.Add(autoTiler);
  }
}
