/// <summary>
/// Inherits the LargeFloorTileDecoration setup, lowers spawnChance to 0.025 and adds one 2x2
/// tile-ID group built with the inherited decoTemplate.
/// </summary>
public class FireLargeFloorTileDecoration : LargeFloorTileDecoration
{
    public FireLargeFloorTileDecoration()
    {
        spawnChance = 0.025f;
        
        gridDecoGroups.Add("LargeFloorTile3", decoTemplate.Factory(
            new[,]
            {
                {284, 285},
                {316, 317}
            }));
    }
}
