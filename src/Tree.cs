using UnityEngine;

/// <summary>
/// Tree prop placed by TreeDecoration; it only hands out its prefab.
/// </summary>
public class Tree : MonoBehaviour
{
    private static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/Tree.prefab");
            }
            return _prefab;
        }
    }
}
