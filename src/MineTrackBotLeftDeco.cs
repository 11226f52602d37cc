/*
 * Places a track piece built from two horizontal sections and a top-right corner section, all at
 * the same Y offset. The constructor sets spawn odds, a 4x6 doodad grid and placement tests. Place
 * rewrites the instance's prefab and world offsets, lets the base class place the first horizontal
 * section, and then spawns the other two sections itself. Each of those two is passed to
 * MineTrackDeco.HandleMineCartSpawn.
 */
using UnityEngine;

public class MineTrackBotLeftDeco : Decoration
{
    public MineTrackBotLeftDeco()
        : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        spawnPrefab = true;
        spawnChance = 0.45f;
        minDupeDistance = 12f;

        // The Ignore cells form a stepped notch in the top right of the 4x6 grid: two cells in row
        // 0 and one cell in row 1.
        gridDecoGroups.Add("MineTrackBotLeft", new HasDoodadGridDecorator(
            new bool[4, 6],
            string.Empty,
            new[,]
            {
                {
                    "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "Ignore",
                    "Ignore"
                },
                {
                    "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad",
                    "Ignore"
                },
                {
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad"
                },
                {
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad",
                    "FloorDoodad"
                }
            }
        ));


        placementTests.Add(ObstacleTest.IsNotObstacleTest);
        placementTests.Add(PathTypeTest.None);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(AdjTileTest.FloorNorth);
        // Requires a floor tile with some overlay to the south, while the west test below accepts
        // a wall or any overlay within magnitude 4.
        placementTests.Add(new AdjTileTest(
            t => t.overlay != Tile.OverlayType.None
                 && t.terrain == Tile.TerrainType.Floor,
            MapOrdinalDirections.South)
        {
            conditionalRow = -1
        }); // (South)
        placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Wall ||
                                                t.overlay != Tile.OverlayType.None,
            MapOrdinalDirections.West, new OrdinalMagnitude(4))
        {
            conditionalCol = 0
        }); // (West)
    }


    public override void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)
    {
        // These fields are set at the start of each call, so every call begins from the same
        // prefab and offsets whatever a previous call left in them.
        prefab = MineTrackDeco.HorSectionPrefab;
        prefabWorldOffsetX = 0.5f;
        prefabWorldOffsetY = 4;
        base.Place(tileGrid, rowOrigin, colOrigin, parentTrans, room);

        GameObject[] prefabs = null;
        float[] xOffsets = null;
        float[] yOffsets = null;
        prefabs = new[]
        {
            MineTrackDeco.HorSectionPrefab,
            MineTrackDeco.TopRightSectionPrefab
        };
        xOffsets = new[]
        {
            1f,
            3f
        };
        yOffsets = new float[2];


        // The base offsets are captured once, so each xOffsets entry is added to the same 0.5 base
        // instead of a running sum. That gives 1.5 for the horizontal section and 3.5 for the
        // corner. Since yOffsets is zero-filled, Y stays 4.
        float origPrefabWorldOffsetX = prefabWorldOffsetX;
        float origPrefabWorldOffsetY = prefabWorldOffsetY;
        for (int i = 0; i < prefabs.Length; i++)
        {
            prefab = prefabs[i];
            prefabWorldOffsetX = origPrefabWorldOffsetX + xOffsets[i];
            prefabWorldOffsetY = origPrefabWorldOffsetY + yOffsets[i];

            // After the loop the fields keep the corner section's values, and the next Place call
            // overwrites them at its start.
            SpawnPrefab(tileGrid, rowOrigin, colOrigin, parentTrans: parentTrans, room: room);
            MineTrackDeco.HandleMineCartSpawn(prefab,
                tileGrid, rowOrigin, colOrigin,
                prefabWorldOffsetX, prefabWorldOffsetY,
                parentTrans, room);
        }
    }
}
