/*
 * Drives an ice fist area effect. Awake finds the sprite, sorter and attack box under fixed child
 * names. Each frame, Update chases a target while the spawn animation plays and halts movement
 * otherwise. SetSpriteLayer and Shatter are public calls that change the draw layer and play the
 * break effects.
 */
using UnityEngine;

public class IceFist : MonoBehaviour
{
    // Variables - Prefab
    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceFist.prefab")); }
    }

    // Variables - Public
    public Transform targetTransform;
    public bool trackTarget = false;
    public Movement movement;
    public Animator anim;
    public Attack attackBox;

    // Variables - Component Data
    private Transform spriteTrans;
    private SpriteRenderer spriteRenderer;
    private SortSpriteLayer spriteSorter;
    private ParticleSystemOverride psOverride;
    /// <summary>
    /// World-space offsets that Shatter adds to the fist position for two smaller bursts, one on
    /// each side.
    /// </summary>
    private Vector3[] shatterOffsets = new Vector3[] { new Vector3(0.2f, -0.2f, 0.0f), new Vector3(-0.2f, 0.2f, 0.0f) };

    private void Awake()
    {
        // PHYSICS
        movement        = gameObject.GetComponent<Movement>();
        anim            = gameObject.GetComponent<Animator>();
        spriteTrans     = transform.Find("IceFistSprite");
        spriteRenderer  = spriteTrans.GetComponent<SpriteRenderer>();
        spriteSorter    = GetComponent<SortSpriteLayer>();
        attackBox       = spriteTrans.Find("AttackBox").GetComponent<Attack>();

        // VISUALS
        psOverride = new ParticleSystemOverride
        {
            startSpeed      = 16.0f,
            startLifetime   = 0.4f,
            startSize       = 2.0f,
        };
    }

    /// <summary>
    /// Movement is stopped on every frame the condition fails, so the fist stays still once
    /// SpawnFist ends, tracking is off, or the target is gone.
    /// </summary>
    public void Update()
    {
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("SpawnFist") && trackTarget && targetTransform != null)
            movement.MoveToTarget(targetTransform.position, 0, 0);
        else
            movement.EndMovement();
    }

    public void SetSpriteLayer()
    {
        // Both the sorting component and the renderer are set, so they agree on "Actor".
        spriteSorter.sortingLayer = "Actor";
        spriteRenderer.sortingLayerName = "Actor";
    }
    public void Shatter()
    {
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position, psOverride);
        // Same speed and lifetime as psOverride but with half the start size, layering small
        // shards over the large ones.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, transform.position, new ParticleSystemOverride
        {
            startSpeed = 16.0f,
            startLifetime = 0.4f,
            startSize = 1.0f,
        });

        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, transform.position + shatterOffsets[0], psOverride);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, transform.position + shatterOffsets[1], psOverride);

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.75f, -1, -1, transform.position);
        // The value passed with the sound is drawn at random between 0.8 and 0.9 on each shatter.
        SoundManager.PlayAudioWithDistance("Shatter", transform.position, null, Random.Range(0.8f, 0.9f));
    }
}
