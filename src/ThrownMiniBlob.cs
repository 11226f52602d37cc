/*
 * A thrown blob that faces its direction of travel by mirroring its x scale and draws on the
 * Overlay layer while airborne. On landing it returns to the Actor layer and, only the first time,
 * plays its death animation, sound, particle and hit spark.
 */
using UnityEngine;

public class ThrownMiniBlob : ThrownItem
{
    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            { prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownMiniBlob.prefab"); }
            return prefab;
        }
    }

    [HideInInspector]
    public Attack attack;

    private bool deadAnimPlayed;

    private SortSpriteLayer spriteSorter;

    public override void Awake()
    {
        base.Awake();

        // Children named "Attack" and "ItemSprite" must exist, or Awake throws.
        attack = transform.Find("Attack").GetComponent<Attack>();
        spriteSorter = transform.Find("ItemSprite").GetComponent<SortSpriteLayer>();
    }

    public override void InitThrow()
    {
        base.InitThrow();

        // Travel to the right keeps normal scale, and any other case, including equal x, mirrors
        // it.
        transform.localScale = targetPosition.x - transform.position.x > 0f ? Vector3.one : new Vector3(-1, 1, 1);

        // Both the sorter and the renderer are set so they agree on the layer.
        spriteSorter.sortingLayer = "Overlay";
        spriteRenderer.sortingLayerName = "Overlay";
    }

    public override void OnLanding()
    {
        base.OnLanding();

        spriteSorter.sortingLayer = "Actor";
        spriteRenderer.sortingLayerName = "Actor";


        // The flag makes a second landing, for example after a rethrow, skip the effects.
        if (!deadAnimPlayed)
        {
            deadAnimPlayed = true;

            anim.Play("Dead", -1, 0f);

            SoundManager.PlayAudioWithDistance("BlobDead", transform.position);

            PoolManager.GetPoolItem<ParticleEffect>("BlobEffect").Emit(1, transform.position);
            PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small,
                transform.position, transform.position);
        }

    }

}
