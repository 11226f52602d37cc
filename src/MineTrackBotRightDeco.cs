/*
 * Mirrors the bottom-left track piece: two horizontal sections and a top-left corner section, all
 * at the same Y offset, placed right to left. The constructor sets spawn odds, a 4x6 doodad grid
 * and placement tests. Place rewrites the instance's prefab and offsets, lets the base class place
 * the first horizontal section, and spawns the other two with SpawnPrefab.
 */
using UnityEngine;

public class MineTrackBotRightDeco : Decoration
{
    public MineTrackBotRightDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        spawnPrefab = true;
        spawnChance = 0.45f;
        minDupeDistance = 12f;

        // The Ignore cells form a stepped notch in the top left of the 4x6 grid: two cells in row
        // 0 and one cell in row 1.
        gridDecoGroups.Add("MineTrackBotRight", new HasDoodadGridDecorator(
            new bool[4, 6],
            string.Empty,
            new[,]
            {
                {
                    "Ignore", "Ignore", "FloorDoodad", "FloorDoodad", "FloorDoodad",
                    "FloorDoodad"
                },
                {
                    "Ignore", "FloorDoodad", "FloorDoodad", "FloorDoodad", "FloorDoodad",
                    "FloorDoodad"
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
        placementTests.Add(new AdjTileTest(
            t => t.overlay != Tile.OverlayType.None
                 && t.terrain == Tile.TerrainType.Floor,
            MapOrdinalDirections.South)
        {
            conditionalRow = -1
        }); // (South)
        // Mirrors the west-side test of the bottom-left variant: it checks east within magnitude 4
        // and uses conditionalCol -1 in place of 0.
        placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Wall ||
                                                t.overlay != Tile.OverlayType.None,
            MapOrdinalDirections.East, new OrdinalMagnitude(4))
        {
            conditionalCol = -1
        }); // (East)
    }


    public override void Place(TileGrid tileGrid, int rowOrigin, int colOrigin, Transform parentTrans = null, Room room = null)
    {
        // These fields are set at the start of each call, so repeated calls do not inherit the
        // corner section's values from the last loop.
        prefab = MineTrackDeco.HorSectionPrefab;

        prefabWorldOffsetX = 5.5f;
        prefabWorldOffsetY = 4;
        base.Place(tileGrid, rowOrigin, colOrigin, parentTrans, room);

        GameObject[] prefabs = null;
        float[] xOffsets = null;
        float[] yOffsets = null;
        prefabs = new[]
        {
            MineTrackDeco.HorSectionPrefab,
            MineTrackDeco.TopLeftSectionPrefab
        };
        xOffsets = new[]
        {
            -1f,
            -3f
        };
        yOffsets = new float[2];


        // Each negative offset is added to the fixed 5.5 base, giving 4.5 for the horizontal
        // section and 2.5 for the corner, so the sections step leftward from the base section. Y
        // stays 4.
        float origPrefabWorldOffsetX = prefabWorldOffsetX;
        float origPrefabWorldOffsetY = prefabWorldOffsetY;
        for (int i = 0; i < prefabs.Length; i++)
        {
            prefab = prefabs[i];
            prefabWorldOffsetX = origPrefabWorldOffsetX + xOffsets[i];
            prefabWorldOffsetY = origPrefabWorldOffsetY + yOffsets[i];

            // Only SpawnPrefab runs for each section here. No mine cart handling call is made,
            // unlike the bottom-left variant.
            SpawnPrefab(tileGrid, rowOrigin, colOrigin, parentTrans: parentTrans, room: room);
        }
    }
}
