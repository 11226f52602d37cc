using UnityEngine;

/// <summary>
/// Torch hung on a wall, placed by WallTorchDecoration.
/// </summary>
public class WallTorch : Torch
{
    private static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/WallTorch.prefab");
            }
            return _prefab;
        }
    }
}
