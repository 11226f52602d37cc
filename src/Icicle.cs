/*
 * Icy Destructible that, when broken, hides its standing and floor sprites, deactivates its hurt
 * box and shatters into ice particles with a sound. Awake needs children named DestructibleSprite
 * and DestructibleFloorSprite, and sets up a particle override that is used for one of the bursts.
 */
using UnityEngine;

public class Icicle : Destructible {

    SpriteRenderer floorSpriteRenderer;
    ParticleSystemOverride pSysSettings;

    public Sprite[] floorSprites;

    /// <summary>
    /// Bundle prefab, loaded on the first Prefab read and kept in this static field.
    /// </summary>
    internal static GameObject _prefab;
    public static GameObject Prefab {
        get {
            if(_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Ice/Icicle.prefab");
            }

            return _prefab;
        }
    }

    public override void Awake() {
        base.Awake();

        pSysSettings = new ParticleSystemOverride();
        pSysSettings.startSpeed = 5f;
        pSysSettings.startLifetime = 0.7f;
        pSysSettings.radius = 0.5f;

        // Transform.Find returns null when a child is missing, so if either lookup fails, the
        // GetComponent call throws here.
        spriteRenderer = transform.Find("DestructibleSprite").GetComponent<SpriteRenderer>();
        floorSpriteRenderer = transform.Find("DestructibleFloorSprite").GetComponent<SpriteRenderer>();
    }

    public override void Break() {
        base.Break();

        // Hidden here regardless of hideSpritesOnBreak, after the base Break has run.
        spriteRenderer.enabled = false;
        floorSpriteRenderer.enabled = false;
        hurtBoxTransform.gameObject.SetActive(false);

        // The first burst, two units up, uses the override; the rest use the effect's own
        // settings, with larger bursts lower down.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position + new Vector3(0, 2f, 0), pSysSettings);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position + new Vector3(0, 2f, 0));
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, transform.position + new Vector3(0f, 1f));
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, transform.position + new Vector3(0, 0.4f));

        SoundManager.PlayAudioWithDistance("Shatter", transform.position);
    }
}
