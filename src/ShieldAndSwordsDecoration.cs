/// <summary>
/// Banner variant using the ShieldAndSwords prefab with chance 0.03 and duplicate distance 4, and
/// its global spawn group set to string.Empty.
/// </summary>
public class ShieldAndSwordsDecoration : BannerDecoration
{
    public ShieldAndSwordsDecoration()
    {
        this.spawnChance = 0.03f;
        this.minDupeDistance = 4f;
        this.globalSpawnGroup = string.Empty;
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/ShieldAndSwords.prefab");
        this.prefabWorldOffsetX = 1f;
        this.prefabWorldOffsetY = 2.25f;
    }
}
