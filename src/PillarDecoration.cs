/// <summary>
/// 2x2 obstacle that spawns the Pillar prefab at offset 1, 2 with chance 0.05 and duplicate
/// distance 6.
/// </summary>
public class PillarDecoration : ObstacleDecoration2x2
{
    public PillarDecoration()
    {
        this.dimensions = new GridDimensions(2, 2, 2, 2);
        this.spawnChance = 0.05f;
        this.spawnPrefab = true;
        this.minDupeDistance = 6f;
        this.prefabWorldOffsetX = 1f;
        this.prefabWorldOffsetY = 2f;
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Pillar.prefab");
    }
}
