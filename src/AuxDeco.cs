/*
 * Describes an extra item placed with a decoration: either another Decoration at a row and column
 * offset or a prefab at a world offset, each with a spawnChance. Each constructor fills one form
 * and leaves the other's fields at their defaults.
 */
using UnityEngine;

public class AuxDeco
{
    public GameObject prefab;

    public Decoration deco;
    public int rowOffset;
    public int colOffset;

    public float prefabWorldOffsetX;
    public float prefabWorldOffsetY;

    public float spawnChance = 1.0f;   

    public AuxDeco(Decoration deco, int rowOffset = 0, int colOffset = 0, float spawnChance = 1.0f)
    {
        this.deco = deco;
        this.rowOffset = rowOffset;
        this.colOffset = colOffset;
        this.spawnChance = spawnChance;

        // A null deco skips this check, so only a real decoration with an empty group logs.
        if (deco != null && deco.globalSpawnGroup == string.Empty)
        {
            UnityEngine.Debug.Log("WARNING: AuxDeco  (" + deco + ") is not using a globalSpawnGroup");
        }
    }

    public AuxDeco(GameObject prefab, float prefabWorldOffsetX = 0, float prefabWorldOffsetY = 0, float spawnChance = 1)
    {
        this.prefab = prefab;
        this.prefabWorldOffsetX = prefabWorldOffsetX;
        this.prefabWorldOffsetY = prefabWorldOffsetY;
        this.spawnChance = spawnChance;

    }
}
