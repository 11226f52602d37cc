/*
 * Places mine-track set pieces on a top wall. base.Place first puts down the entrance prefab; then
 * a chain of track prefabs, picked by the name of the matched grid group, is spawned at fixed
 * world offsets from that entrance. The static prefab properties load each asset from ChaosBundle
 * on first use and are shared with the corner decorations, which also call HandleMineCartSpawn.
 * AddEntranceTests and then AddTrackTests fill one shared placement test list, and three
 * auto-tilers each target one wall row. Place reuses the instance fields prefab and
 * prefabWorldOffsetX/Y as scratch state for each spawned piece, so it sets them again at the start
 * of every call.
 */
using UnityEngine;

public class MineTrackDeco : Decoration
{
    /// <summary>
    /// Static caches shared by every instance and by the corner decorations; each stays null until
    /// its property is first read.
    /// </summary>
    private static GameObject _entrancePrefab;
    private static GameObject _vertSectionPrefab;
    private static GameObject _horSectionPrefab;
    private static GameObject _vertSectionEndBotPrefab;
    private static GameObject _botLeftSectionPrefab;
    private static GameObject _botRightSectionPrefab;
    private static GameObject _topRightSectionPrefab;
    private static GameObject _topLeftSectionPrefab;

    /// <summary>
    /// Loads lazily: a null cache triggers ChaosBundle.Get, and a null result is not kept, so the
    /// next read asks the bundle again. Every prefab property below follows the same pattern.
    /// </summary>
    public static GameObject EntrancePrefab
    {
        get
        {
            if(_entrancePrefab == null)
            {
                _entrancePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackEntrance.prefab");
            }
            return _entrancePrefab;
        }
    }

    public static GameObject VertSectionPrefab
    {
        get
        {
            if (_vertSectionPrefab == null)
            {
                _vertSectionPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackVertSection.prefab");
            }
            return _vertSectionPrefab;
        }
    }

    public static GameObject HorSectionPrefab
    {
        get
        {
            if (_horSectionPrefab == null)
            {
                _horSectionPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackHorSection.prefab");
            }
            return _horSectionPrefab;
        }
    }

    public static GameObject VertSectionEndBotPrefab
    {
        get
        {
            if (_vertSectionEndBotPrefab == null)
            {
                _vertSectionEndBotPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackVertSectionEndBot.prefab");
            }
            return _vertSectionEndBotPrefab;
        }
    }

    public static GameObject BotLeftSectionPrefab
    {
        get
        {
            if(_botLeftSectionPrefab == null)
            {
                _botLeftSectionPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackBotLeftSection.prefab");
            }
            return _botLeftSectionPrefab;
        }
    }

    public static GameObject BotRightSectionPrefab
    {
        get
        {
            if(_botRightSectionPrefab == null)
            {
                _botRightSectionPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackBotRightSection.prefab");
            }
            return _botRightSectionPrefab;
        }
    }

    public static GameObject TopRightSectionPrefab
    {
        get
        {
            if(_topRightSectionPrefab == null)
            {
                _topRightSectionPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackTopRightSection.prefab");
            }
            return _topRightSectionPrefab;
        }
    }

    public static GameObject TopLeftSectionPrefab
    {
        get
        {
            if(_topLeftSectionPrefab == null)
            {
                _topLeftSectionPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/MineTrack/MineTrackTopLeftSection.prefab");
            }
            return _topLeftSectionPrefab;
        }
    }

    /// <summary>
    /// Registers three grid groups whose keys must match the case labels in Place exactly, because
    /// Place picks the track pieces by GroupName.
    /// </summary>
    public MineTrackDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1.0f)
    {
        this.spawnPrefab = true;
        // Lower than the 0.25 set by the top-left and top-right corner variants.
        this.spawnChance = 0.1f;
        this.minDupeDistance = 12.0f;
        // Each string grid has the same shape as its bool array (8 by 4 here): row 0 is
        // OverlayDoodad, rows 1 to 3 WallDoodad3 and rows 4 to 7 FloorDoodad, lining up with the
        // rows the placement tests name.
        this.gridDecoGroups.Add("MineTrackStraightVert", new HasDoodadGridDecorator(
            new bool[8, 4], string.Empty,
            new string[,]
            {
                { "OverlayDoodad", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" }
            }, true));

        // Has two floor rows instead of four; Place pairs this group with a single vertical end
        // piece.
        this.gridDecoGroups.Add("MineTrackStraightVertMini", new HasDoodadGridDecorator(
            new bool[6, 4], string.Empty,
            new string[,]
            {
                { "OverlayDoodad", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" }
            }, true));

        // Eleven columns wide; columns 4 to 6 are Ignore in rows 0 to 4, so the wall part splits
        // into two 4-column stretches over a shared floor in rows 5 to 8. Place answers this with
        // a second entrance 7 units to the right and a loop of track between the two.
        this.gridDecoGroups.Add("MineTrackVertLoop", new HasDoodadGridDecorator(
            new bool[9, 11], string.Empty,
            new string[,]
            {
                { "OverlayDoodad", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad", "Ignore", "Ignore", "Ignore", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad", "OverlayDoodad" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3", "Ignore", "Ignore", "Ignore", "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3", "Ignore", "Ignore", "Ignore", "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3", "Ignore", "Ignore", "Ignore", "WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "Ignore", "Ignore", "Ignore", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" },
                { "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad" }
            }, true));

        // The three tilers differ only in the row given to their TileGridRowTest (1, 2 and 3, each
        // matched with Equals), one for each wall row of the grids.
        AutoTiler tiler = new AutoTiler(null, null, null, true, false, null, "WallDoodad", false, string.Empty, false, false);
        TileGridRowTest test = new TileGridRowTest(1, true, IntComparisonType.Equals);
        tiler.testGroup.Add(test);
        this.autoTilers.Add(tiler);

        AutoTiler topTiler = new AutoTiler(null, null, null, true, false, null, "WallDoodad", false, string.Empty, false, false);
        TileGridRowTest topTest = new TileGridRowTest(2, true, IntComparisonType.Equals);
        topTiler.testGroup.Add(topTest);
        this.autoTilers.Add(topTiler);

        AutoTiler otherTopTiler = new AutoTiler(null, null, null, true, false, null, "WallDoodad", false, string.Empty, false, false);
        TileGridRowTest otherTopTest = new TileGridRowTest(3, true, IntComparisonType.Equals);
        otherTopTiler.testGroup.Add(otherTopTest);
        this.autoTilers.Add(otherTopTiler);

        // Both helpers append to the same placementTests list, so the entrance tests come before
        // the track tests.
        AddEntranceTests();
        AddTrackTests();
    }

    /// <summary>
    /// Adds tests for the track area: no obstacle, no path type and none of the three floor
    /// doodads, plus an all-directions floor adjacency test and a floor terrain test, whose rows
    /// are compared with GreaterThan against 4 and 3.
    /// </summary>
    private void AddTrackTests()
    {
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(PathTypeTest.None);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        this.placementTests.Add(new AdjTileTest((Tile t) => { return t.terrain == Tile.TerrainType.Floor; }, MapOrdinalDirections.Everything)
        {
            conditionalRow = 4,
            comparisonType = IntComparisonType.GreaterThan
        });
        this.placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor)
        {
            conditionalRow = 3,
            comparisonType = IntComparisonType.GreaterThan
        });
    }

    /// <summary>
    /// Adds tests for the wall part of the footprint: row 0 must be top-wall overlay with no
    /// OverlayDoodad; rows 1 to 3 need walls east and west and none of the three wall doodads; no
    /// tile may be or border a pit; and row 0 also checks northward, up to a magnitude of 4, for
    /// wall terrain or any overlay.
    /// </summary>
    private void AddEntranceTests()
    {
        this.placementTests.Add(OverlayTypeTest.TopWallRow0);
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallEast,
            MapOrdinalDirections.Everything, null, null, false)
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallWest,
            MapOrdinalDirections.Everything, null, null, false)
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(TerrainTypeTest.NotPit);
        this.placementTests.Add(AdjTileTest.NoPitSurround2);

        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3")
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2")
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad")
        {
            conditionalRows = new int[] { 1, 2, 3 }
        });

        this.placementTests.Add(new HasDoodadTest(false, null, "OverlayDoodad")
        {
            conditionalRow = 0
        });

        this.placementTests.Add(new AdjTileTest((Tile t) => { return t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None; },
            MapOrdinalDirections.North, new OrdinalMagnitude(4))
        {
            conditionalRow = 0
        });
    }

    /// <summary>
    /// Spawns the entrance first through base.Place at offset (2, 5), then adds the track pieces
    /// for the matched group, each at the entrance offset plus its own entries in xOffsets and
    /// yOffsets.
    /// </summary>
    public override void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)
    {
        this.prefab = MineTrackDeco.EntrancePrefab;
        this.prefabWorldOffsetX = 2.0f;
        this.prefabWorldOffsetY = 5.0f;
        base.Place(tileGrid, rowOrigin, colOrigin, parentTrans, room);

        // With no matched group, only the entrance is placed; otherwise the first group's name
        // decides the rest.
        if (this.curGridDecoGroup.Count == 0) return;
        string groupName = this.curGridDecoGroup[0].GroupName;

        GameObject[] prefabs = null;
        float[] xOffsets = null;
        float[] yOffsets = null;

        // Example for MineTrackStraightVert: the two pieces land at offsets (2, 6) and (2, 8). The
        // mini group gives one end piece at (2, 6).
        switch (groupName)
        {
            case "MineTrackStraightVert":
                prefabs = new GameObject[] { VertSectionPrefab, VertSectionEndBotPrefab };
                // new float[2] is zero-filled, so both pieces keep the entrance x offset.
                xOffsets = new float[2];
                yOffsets = new float[] { 1.0f, 3.0f };
                break;
            case "MineTrackStraightVertMini":
                prefabs = new GameObject[] { VertSectionEndBotPrefab };
                xOffsets = new float[1];
                yOffsets = new float[] { 1.0f };
                break;
            // Traced from the (2, 5) entrance: bottom-left corner at (2, 8), horizontal pieces at
            // (4.5, 8), (5.5, 8) and (6.5, 8), bottom-right corner at (9, 8), and a second
            // entrance at (9, 5).
            case "MineTrackVertLoop":
                prefabs = new GameObject[]
                {
                    BotLeftSectionPrefab,
                    HorSectionPrefab,
                    HorSectionPrefab,
                    HorSectionPrefab,
                    BotRightSectionPrefab,
                    EntrancePrefab,
                };
                xOffsets = new float[]{ 0.0f, 2.5f, 3.5f, 4.5f, 7.0f, 7.0f };
                yOffsets = new float[]{ 3.0f, 3.0f, 3.0f, 3.0f, 3.0f, 0.0f };
                break;
            // Any other name, such as a key renamed in the constructor without updating this
            // switch, leaves only the entrance.
            default:
                return;
        }

        if (prefabs == null) return;

        // Read after base.Place, so every piece is offset from the entrance position set at the
        // top of this method.
        float initialXOffset = this.prefabWorldOffsetX;
        float initialYOffset = this.prefabWorldOffsetY;
        GameObject initialPrefab = this.prefab;
        for (int i = 0; i < prefabs.Length; i++)
        {
            // Overwrites the instance fields that SpawnPrefab reads. They keep the last piece's
            // values after the loop, which is why Place sets them again on entry.
            this.prefab = prefabs[i];
            this.prefabWorldOffsetX = initialXOffset + xOffsets[i];
            this.prefabWorldOffsetY = initialYOffset + yOffsets[i];
            this.SpawnPrefab(tileGrid, rowOrigin, colOrigin, 0, 0, parentTrans, room);
            // Receives the piece's final offsets, so any cart is positioned relative to that
            // piece.
            HandleMineCartSpawn(this.prefab, tileGrid, rowOrigin, colOrigin, this.prefabWorldOffsetX, this.prefabWorldOffsetY, parentTrans, room);
        }
    }

    /// <summary>
    /// Static so the corner decorations can share it. A vertical straight or vertical end piece may
    /// get a MineCartVertDeco and a horizontal piece a MineCartHorDeco; corners and entrances get
    /// nothing. The match compares the prefab against the cached properties.
    /// UnityEngine.Random.value must exceed 0.25, so roughly three in four eligible pieces try, and
    /// a new deco is placed only if its CanPlace passes at the same row and column.
    /// </summary>
    public static void HandleMineCartSpawn(GameObject prefab, TileGrid tileGrid, int rowOrigin, int colOrigin, float prefabWorldOffsetX, float prefabWorldOffsetY, Transform parentTrans, Room room)
    {
        if (prefab == MineTrackDeco.VertSectionPrefab || prefab == MineTrackDeco.VertSectionEndBotPrefab)
        {
            if (UnityEngine.Random.value > 0.25f)
            {
                MineCartVertDeco deco = new MineCartVertDeco();
                // The row is (int)(rowOrigin + offsetY) - 3 and the column is (int)(colOrigin +
                // offsetX) - 1. With origin (10, 20) and offsets x 2, y 6, that gives row 13 and
                // column 21.
                if (deco.CanPlace(tileGrid, (int)(rowOrigin + prefabWorldOffsetY) - 3, (int)(colOrigin + prefabWorldOffsetX) - 1))
                {
                    deco.Place(tileGrid, (int)(rowOrigin + prefabWorldOffsetY) - 3, (int)(colOrigin + prefabWorldOffsetX) - 1, parentTrans, room);
                }
            }
        }
        else if (prefab == MineTrackDeco.HorSectionPrefab)
        {
            if (UnityEngine.Random.value > 0.25f)
            {
                MineCartHorDeco deco = new MineCartHorDeco();
                // Uses the same arithmetic. With origin (10, 20) and offsets x 4.5, y 8, the cast
                // drops the .5, giving row 15 and column 23.
                if (deco.CanPlace(tileGrid, (int)(rowOrigin + prefabWorldOffsetY) - 3, (int)(colOrigin + prefabWorldOffsetX) - 1))
                {
                    deco.Place(tileGrid, (int)(rowOrigin + prefabWorldOffsetY) - 3, (int)(colOrigin + prefabWorldOffsetX) - 1, parentTrans, room);
                }
            }
        }
    }
}
