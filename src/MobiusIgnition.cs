/*
 * Melee skill object whose Start only spawns a fire explosion where it stands, and skips the base
 * Start and its audio.
 */
using UnityEngine;

#pragma warning disable 1591

public class MobiusIgnition : MeleeAttackObject
{
    private static GameObject prefab;
    public static GameObject  Prefab => prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/MobiusIgnition.prefab"));

    public override void Start() { FireExplosion.SpawnExplosion(transform.position, .5f, 1f); }
}
