/*
 * Runs the floor-grate base setup, then sets dimensions (5, 5, 2, 2), raises spawn chance to 0.18
 * and loads its prefab lazily. It also swaps two base tests for FloorSurround and a hallway test,
 * and adds a third AutoTiler on "Floor".
 */
using System;
using System.Collections.Generic;
using static ContentBlock;

public class LightningFloorGrateVertDeco : LightningFloorGrateBaseDeco
{
    private static UnityEngine.GameObject _prefab;

    public LightningFloorGrateVertDeco() : base()
    {
        dimensions = new GridDimensions(5, 5, 2, 2);
        spawnChance = .18f;

        prefab = Prefab;

        // Remove finds these only because the base constructor has already added the same static
        // objects. If it had not, both calls would do nothing.
        placementTests.Remove(HasDoodadTest.NoFloorSetTest);
        placementTests.Remove(AdjTileTest.FloorSurround2);

        placementTests.Add(AdjTileTest.FloorSurround);
        placementTests.Add(RoomStubTest.Hallway);

        autoTilers.Add(new AutoTiler(new int[] { 1024 }, null, null, false, false, null, "Floor", false, string.Empty));
    }

    #region Assets
    public static UnityEngine.GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningFloorGrateVert.prefab");
            }
            return _prefab;
        }
    }
    #endregion
}
