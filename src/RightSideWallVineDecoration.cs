/*
 * Mirrors the left-side wall vine. Each grid's two columns are swapped, so Vine_0's row {865, 866}
 * becomes {866, 865}. Direction is set to SouthWest, and column 0 must carry the RightWall overlay
 * instead of LeftWall.
 */
using UnityEngine;

public class RightSideWallVineDecoration : Decoration
{
    public RightSideWallVineDecoration() : base()
    {
        spawnChance = 1;
        // Direction is set only here; the left-side constructor does not assign it.
        direction = MapOrdinalDirections.SouthWest;
        TileSetIDGridDecoTemplate overlayTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", tileSetName: "EarthTileSet");

        gridDecoGroups.Add("Vine_0", overlayTemplate.Factory(new int[,] { { 866 , 865 }, { 772 , 771 }, { 930, 929 } }));
        gridDecoGroups.Add("Vine_1", overlayTemplate.Factory(new int[,] { { 866 , 865 }, { 804, 803  }, { 836 , 835 }, { 930, 929 } }));
        gridDecoGroups.Add("Vine_2", overlayTemplate.Factory(new int[,] { { 866, 865 }, { 868, 867 }, { 900 , 899 }, { 930, 929 } }));
        gridDecoGroups.Add("Vine_3", overlayTemplate.Factory(new int[,] { { 772, 771 } }));

        placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        placementTests.Add(new OverlayTypeTest(OverlayTypeTest.RightWall) { conditionalCol = 0 });
        placementTests.Add(new CompositeTileGridTest(TerrainTypeTest.WallOrFloor) { conditionalCol = 1 });
        // Unlike the left-side version, this one adds an overlay auto tiler.
        autoTilers.Add(new AutoTiler(includeHallways:false, tileLayerName: "OverlayDoodad"));
    }
}
