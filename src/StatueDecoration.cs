/*
 * Spawns a statue prefab on a 2-by-2 footprint. It reuses ObstacleDecoration2x2 and adds chance,
 * spacing and world offsets.
 */
using System;

public class StatueDecoration : ObstacleDecoration2x2
{
  public StatueDecoration()
  {
    dimensions = new GridDimensions(2, 2, 2, 2);
    spawnChance = 0.05f;
    spawnPrefab = true;
    minDupeDistance = 6f;
    prefabWorldOffsetX = 1f;
    prefabWorldOffsetY = 2f;

    prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/WizardStatue.prefab");
  }
}
