/// <summary>
/// Single-tile obstacle that uses the StaticFloorSpike prefab at offset 0.5, 1 and keeps every
/// inherited obstacle test and marker.
/// </summary>
public class StaticFloorSpikeDecoration : ObstacleDecoration
{
    public StaticFloorSpikeDecoration() : base()
    {
        this.dimensions = new GridDimensions(1, 1, 1, 1);
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/StaticFloorSpike.prefab");
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 1f;
    }
}
