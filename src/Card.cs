/*
 * Runs a card effect through a chain of animations from its own Update: spawn, then an optional
 * sheen, flip and summon, each started only once the animator reports that the clip before it has
 * finished. Private step flags track how far the chain has got, and InitCardSettings clears them
 * so the chain starts over from the spawn on the next frame. The summon step plays a teleport
 * sound, shakes the camera and activates objRef. The card destroys itself when the summon clip
 * ends. InitSpriteRenderer works on its own: it copies another renderer's sprite, colour, palette
 * and scale onto the card's EntitySprite child.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// One card of a MultiCard summon. It plays its spawn animation, then the sheen, flip and summon
/// steps as soon as the matching autoPlay flag is set; the summon shows the held object (objRef),
/// and the card removes itself when the summon animation ends.
/// </summary>
public class Card : MonoBehaviour, ICard
{
    private static GameObject prefab;
    /// <summary>
    /// The prefab is loaded from the bundle on first access and then cached. A null result leaves
    /// the cache empty, so the next access tries again.
    /// </summary>
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Cards/Card.prefab");
            }
            return prefab;
        }
    }

    [HideInInspector] public Animator anim;
    [HideInInspector] public SpriteRenderer entitySpriteRenderer;
    [HideInInspector] public SpriteRenderer shadowRenderer;
    [HideInInspector] public SortSpriteLayer[] spriteSorters;

    public GameObject objRef;
    public Entity entityScript;
    public ElementType element;

    /// <summary>The alternative spawn animation ("SpawnAlt").</summary>
    public bool playAltSpawn;
    public bool autoPlaySheen = true;
    public bool autoPlayFlip = true;
    public bool autoPlaySummon = true;
    /// <summary>Hides the card's shadow.</summary>
    public bool disableShadow;

    /// <summary>
    /// Step flags that Update sets in order. destroyQueued stops all further work once Destroy has
    /// been called, because Unity keeps the object alive until the end of the frame.
    /// </summary>
    bool spawnStarted;
    bool spawnPlayed;
    bool sheenPlayed;
    bool flipPlayed;
    bool summonPlayed;
    bool destroyQueued;

    void Awake()
    {
        anim = GetComponent<Animator>();

        // The EntitySprite and ShadowSprite children are optional. When one is missing its
        // renderer stays null, and the steps that use it are skipped.
        Transform entitySpriteTrans = transform.Find("EntitySprite");
        if (entitySpriteTrans != null)
        {
            entitySpriteRenderer = entitySpriteTrans.GetComponent<SpriteRenderer>();
        }

        Transform shadowTrans = transform.Find("ShadowSprite");
        if (shadowTrans != null)
        {
            shadowRenderer = shadowTrans.GetComponent<SpriteRenderer>();
        }

        spriteSorters = GetComponentsInChildren<SortSpriteLayer>();
    }

    void Update()
    {
        if (destroyQueued)
        {
            return;
        }

        // This runs on the first frame only. The spawn clip starts and the frame ends, so
        // AnimPlayed is checked against the spawn from the next frame on.
        if (!spawnStarted)
        {
            spawnStarted = true;
            if (disableShadow && shadowRenderer != null)
            {
                shadowRenderer.enabled = false;
            }
            anim.Play(playAltSpawn ? "SpawnAlt" : "Spawn", -1, 0f);
            return;
        }

        // Each step waits for the animation before it to finish.
        if (!spawnPlayed)
        {
            if (!anim.AnimPlayed())
            {
                return;
            }
            spawnPlayed = true;
        }

        // The sheen is only considered before the flip, so setting autoPlaySheen after the flip
        // has started never plays it. It starts in the same frame that the spawn finishes.
        if (autoPlaySheen && !sheenPlayed && !flipPlayed)
        {
            sheenPlayed = true;
            anim.Play("Sheen", -1, 0f);
            return;
        }

        if (autoPlayFlip && !flipPlayed)
        {
            // Without a sheen, the flip follows the spawn at once, since the spawn has already
            // been seen to finish.
            if (sheenPlayed && !anim.AnimPlayed())
            {
                return;
            }
            flipPlayed = true;
            anim.Play("Flip", -1, 0f);
            return;
        }

        // This waits on whichever clip came last: the flip, the sheen or the spawn. While
        // autoPlaySummon is false, the card holds its last clip and is not destroyed.
        if (autoPlaySummon && !summonPlayed)
        {
            if (!anim.AnimPlayed())
            {
                return;
            }
            summonPlayed = true;
            anim.Play("Summon", -1, 0f);
            SoundManager.PlayAudioWithDistance("Teleport", transform.position, null, 24f);
            CameraController.ShakeCamera();

            // The summoned object stays hidden until the card plays its summon.
            if (objRef != null)
            {
                objRef.SetActive(true);
            }
            return;
        }

        if (summonPlayed && anim.AnimPlayed())
        {
            destroyQueued = true;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A null objPos keeps the current position. The step flags are cleared but destroyQueued is
    /// not, so a card that is already being destroyed does not restart.
    /// </summary>
    public void InitCardSettings(Entity entityScript = null, GameObject objRef = null, SpriteRenderer objSpriteRenderer = null, ElementType element = ElementType.Neutral,
        Vector3? objPos = null, int paletteIndexOverride = -1)
    {
        if (objPos != null)
        {
            transform.position = objPos.Value;
        }

        this.entityScript = entityScript;
        this.objRef = objRef;
        this.element = element;
        spawnStarted = false;
        spawnPlayed = false;
        sheenPlayed = false;
        flipPlayed = false;
        summonPlayed = false;
    }

    /// <summary>
    /// Shows the summoned entity's sprite on the card at the given offset, with the entity's
    /// palette (or paletteIndexOverride when 0 or more) and the entity's scale.
    /// </summary>
    public void InitSpriteRenderer(SpriteRenderer parentRenderer, Vector3 offset, Entity givenEntity = null, int paletteIndexOverride = -1)
    {
        // Without a source renderer or material the card sprite is left unchanged.
        if (entitySpriteRenderer == null || parentRenderer == null || parentRenderer.material == null)
        {
            return;
        }

        // A source material without a _Palette property gets the plain masked material. Otherwise
        // the palette texture and count are copied over. For example, a paletteIndexOverride of 3
        // gives index 3, while the default of -1 keeps the source's own index.
        if (!parentRenderer.material.HasProperty("_Palette"))
        {
            entitySpriteRenderer.material = Globals.SpriteDiffuseMasked;
        }
        else
        {
            entitySpriteRenderer.material = Globals.PaletteSwapMasked;
            entitySpriteRenderer.material.SetTexture("_Palette", parentRenderer.material.GetTexture("_Palette"));
            entitySpriteRenderer.material.SetFloat("_PaletteCount", parentRenderer.material.GetFloat("_PaletteCount"));
            entitySpriteRenderer.material.SetFloat("_PaletteIndex", paletteIndexOverride >= 0 ? paletteIndexOverride : parentRenderer.material.GetFloat("_PaletteIndex"));
        }

        entitySpriteRenderer.sprite = parentRenderer.sprite;
        entitySpriteRenderer.color = parentRenderer.color;

        // The scale comes from the given entity, or else from the parent transform of the source
        // renderer. With neither, the card sprite keeps its own scale.
        if (givenEntity != null)
        {
            entitySpriteRenderer.transform.localScale = givenEntity.transform.localScale;
        }
        else if (parentRenderer.transform.parent != null)
        {
            entitySpriteRenderer.transform.localScale = parentRenderer.transform.parent.localScale;
        }

        if (entitySpriteRenderer.material.HasProperty("_OutlineColor"))
        {
            entitySpriteRenderer.material.SetColor("_OutlineColor", Arcana.cardOutlineColor);
        }
        if (entitySpriteRenderer.material.HasProperty("_OutlineColor2"))
        {
            entitySpriteRenderer.material.SetColor("_OutlineColor2", Arcana.cardOutlineColor2);
        }

        entitySpriteRenderer.transform.localPosition = offset;
    }
}
