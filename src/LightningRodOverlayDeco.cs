/*
 * Places a one-tile prefab on tiles that pass the MajorCorner overlay test, at 0.2 odds with
 * spacing 4. It also applies the overlay-doodad tests for the tile and its surroundings. The
 * prefab is loaded on first use and cached in a static field.
 */
using System;
using static ContentBlock;

public class LightningRodOverlayDeco : Decoration
{
    private static UnityEngine.GameObject _prefab;

    public LightningRodOverlayDeco() : base()
    {
        dimensions = new GridDimensions(1, 1, 1, 1);

        prefab = Prefab;

        spawnPrefab = true;
        spawnChance = .2f;
        minDupeDistance = 4;

        prefabWorldOffsetX = 0f;
        prefabWorldOffsetY = 0f;

        placementTests.Add(OverlayTypeTest.MajorCorner);
        placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        placementTests.Add(AdjTileTest.NoOverlayDoodadSurround);
    }

    #region Assets
    public static UnityEngine.GameObject Prefab
    {
        get
        {
            // Only a null field causes a load, so a null result is tried again on the next access.
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/LightningRodOverlay.prefab");
            }
            return _prefab;
        }
    }
    #endregion

}
