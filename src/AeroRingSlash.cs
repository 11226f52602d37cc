/*
 * Loads its prefab once and caches it; Activate restarts the Slash animation from its beginning.
 */
using UnityEngine;

public class AeroRingSlash : MonoBehaviour
{
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AeroRingSlash.prefab"));
        }
    }

    public void Activate()
    {
        anim.Play("Slash", -1, 0f);
    }

    private static GameObject prefab;

    public Animator anim;
}
