using UnityEngine;

/// <summary>
/// The marker shown over an entity under the chaos status; its FollowTransform keeps it on the
/// entity.
/// </summary>
public class ChaosLungeMarker : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ChaosLungeMarker.prefab");
            }
            return prefab;
        }
    }

    public FollowTransform followTransform;

    void Awake()
    {
        if (followTransform == null)
        {
            followTransform = GetComponent<FollowTransform>();
        }
    }
}
