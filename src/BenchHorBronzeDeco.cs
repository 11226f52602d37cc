/*
 * Extends BenchHorDecoration: after the base constructor runs, it swaps in its own lazily cached
 * prefab, sets spawn odds to 0.25 and adds one more doodad test.
 */
using System;
using static ContentBlock;

public class BenchHorBronzeDeco : BenchHorDecoration
{
    private static UnityEngine.GameObject _prefab;

    public BenchHorBronzeDeco() : base()
    {
        prefab = Prefab;
        spawnChance = .25f;
        placementTests.Add(HasDoodadTest.NoWallDoodad2SetTest);
    }

    public static UnityEngine.GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/BenchHorBronze.prefab");
            }
            return _prefab;
        }
    }
}
