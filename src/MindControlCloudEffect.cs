/*
 * Adds nothing to BaseEffect except a prefab loaded lazily from the asset bundle and cached
 * statically.
 */
using UnityEngine;


public class MindControlCloudEffect : BaseEffect { 
    private static GameObject prefab = null;
    public static GameObject Prefab {
        get {
            if(prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/MindControlCloudEffect.prefab");
            }
            return(prefab);
        }
    }
}
