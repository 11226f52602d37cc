/// <summary>
/// Sets up a pit-terrain decoration with no prefab assigned. One template bound to the "Pit" tile
/// layer builds four tile-set-ID groups: two single tiles, a 2x4 block and a 2x2 block. Placement
/// requires Pit terrain plus an adjacency test that checks for Pit terrain to the north with
/// magnitude 4.
/// </summary>
public class LavaVarDeco : Decoration
{
    public LavaVarDeco()
    {
        spawnChance = 0.25f;
        minDupeDistance = 6f;

        TileSetIDGridDecoTemplate lavaVarTsidDecoTemplate = new TileSetIDGridDecoTemplate(
            tileLayerName: "Pit");

        gridDecoGroups.Add("LavaVarDeco0", lavaVarTsidDecoTemplate.Factory(tileSetIDs: new[,]
        {
            {706}
        }));

        gridDecoGroups.Add("LavaVarDeco1", lavaVarTsidDecoTemplate.Factory(tileSetIDs: new[,]
        {
            {707}
        }));

        gridDecoGroups.Add("LavaVarDeco2", lavaVarTsidDecoTemplate.Factory(tileSetIDs: new[,]
        {
            {737, 738, 739, 740},
            {769, 770, 771, 772}
        }));

        gridDecoGroups.Add("LavaVarDeco3", lavaVarTsidDecoTemplate.Factory(tileSetIDs: new[,]
        {
            {741, 742},
            {773, 774}
        }));

        placementTests.Add(TerrainTypeTest.Pit);
        placementTests.Add(
            new AdjTileTest(t => t.terrain == Tile.TerrainType.Pit,
                MapOrdinalDirections.North,
                new OrdinalMagnitude(4))
        );
    }
}
