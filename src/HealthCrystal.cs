/*
 * Destructible crystal that always drops loot when broken and shatters into a burst of tinted
 * glass particles. The prefab and the particle override are each created once and shared through
 * static properties.
 */
using System;
using UnityEngine;

public class HealthCrystal : Destructible {

    private static GameObject prefab;

    public static GameObject Prefab {
        // Loaded from the bundle on first access and cached in the static field.
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/HealthCrystal.prefab"));
    }

    public Light light;

    public override void Break() {
        // Turning dropLoot off stops the base Break from dropping, so the single drop below
        // happens whoever broke the crystal.
        dropLoot = false;
        base.Break();

        LootManager.DropLoot(lootTableName, transform.position + lootDropOffset);

        // Effects are centred on the sprite's position, with small bursts half a unit below and
        // above it.
        Vector2 pos = spriteRenderer.transform.position;
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(2, pos - Vector2.up * 0.5f, CrystalShatterOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(2, pos + Vector2.up * 0.5f, CrystalShatterOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(8, pos, CrystalShatterOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(4, pos, CrystalShatterOverride);
    }
    protected static ParticleSystemOverride _crystalShatterOverride;
    /// <summary>
    /// One override instance is created lazily and shared by every crystal break.
    /// </summary>
    public static ParticleSystemOverride CrystalShatterOverride {
        get {
            if(_crystalShatterOverride == null) {
                _crystalShatterOverride = new ParticleSystemOverride() {
                    startColor = new Color(1f, 0.45f, 0.55f, 0.75f),
                    startLifetime = 0.5f,
                    radius = 0.25f,
                    startSpeed = 30f
                };
            }

            return _crystalShatterOverride;
        }
    }

}
