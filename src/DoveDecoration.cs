/// <summary>
/// Places the Dove enemy prefab at offset 0.5, 0.5 with chance 0.01 and duplicate distance 12. It
/// is kept off connections and out of hallways, and needs no obstacles surrounding it.
/// </summary>
public class DoveDecoration : EnemyDecoration
{
    public DoveDecoration() : base(1, 1, 1, 1)
    {
        this.prefab = Dove.Prefab;
        this.spawnChance = 0.01f;
        this.spawnPrefab = true;
        this.minDupeDistance = 12f;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 0.5f;
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(RoomStubTest.NotHallway);
        this.placementTests.Add(AdjTileTest.NoObstacleSurround);
    }
}
