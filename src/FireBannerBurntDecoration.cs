/*
 * Keeps the BannerDecoration setup and only swaps in the burnt banner prefab.
 */
using UnityEngine;

public class FireBannerBurntDecoration : BannerDecoration
{
    public FireBannerBurntDecoration()
    {
        prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/FireBannerBurnt.prefab");
    }
}
