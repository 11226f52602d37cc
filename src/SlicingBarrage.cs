/*
 * Adds only a cached prefab loader to the base melee attack behaviour.
 */
using UnityEngine;

#pragma warning disable 1591

public class SlicingBarrage : MeleeAttackObject
{
    private static GameObject       prefab;
    public static   GameObject      Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/SlicingBarrage.prefab"));
}
