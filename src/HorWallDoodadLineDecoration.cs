/// <summary>
/// Horizontal wall line that spawns a prefab on every tile. newCondRow chooses the row that its
/// north-wall test applies to.
/// </summary>
public class HorWallDoodadLineDecoration : DoodadAgainstWallDecoration
{
    protected int condRow;

    public HorWallDoodadLineDecoration(int newCondRow = 0)
    {
        this.condRow = newCondRow;
        this.dimensions = new GridDimensions(1, 1, 2, 4);
        this.spawnPrefabOnEveryTile = true;
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallNorth)
        {
            conditionalRow = this.condRow
        });
    }
}
