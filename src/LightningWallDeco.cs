/*
 * Base for the wall-strip decorations. It sets spawn chance 1 with zero spacing, a template bound
 * to "Overlay" and "LightningTileSet", and an overlay test on row 0 using a GreaterThan
 * comparison.
 */
using static ContentBlock;

public class LightningWallDeco : Decoration
{
    /// <summary>
    /// Subclasses call Factory on this template to build their tile-ID grids.
    /// </summary>
    protected TileSetIDGridDecoTemplate decoTemplate;

    public LightningWallDeco() : base()
    {
        spawnChance = 1f;
        minDupeDistance = 0;
        decoTemplate = new TileSetIDGridDecoTemplate("Overlay", "LightningTileSet");
        placementTests.Add(new OverlayTypeTest(OverlayTypeTest.Complete) { conditionalRow = 0, comparisonType = IntComparisonType.GreaterThan });
    }
}
