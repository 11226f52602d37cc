/*
 * Drives a card-shaped summon effect. Awake caches child renderers, the light and the particle
 * system by fixed child paths. InitCardSettings positions the card, copies a source sprite onto
 * its icon and rearms two flags. Update then walks a two-stage animation sequence: the first stage
 * plays once spawnPlayed is false and the AnimPlayed check passes, and the second plays on
 * flipPlayed, adding sound, camera shake, particles and activation of objRef. Spawn starts the
 * first animation, either directly or through AnimEffect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public class Arcana : MonoBehaviour, ICard
{
    public static Color cardOutlineColor = new Color(0.41373f, 0.35882f, 0.333137f);
    public static Color cardOutlineColor2 = new Color(0.41373f, 0.35882f, 0.333137f, 0.15f);

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public AnimEffect animEffect;

    public bool autoPlaySpawn;
    public Entity entityScript;

    /// <summary>
    /// Cached by the Prefab getter, which loads it from ChaosBundle on first access and returns the
    /// same object afterwards.
    /// </summary>
    public static GameObject _prefab;
    public GameObject objRef;

    private Vector3 objPos;

    [HideInInspector]
    public new Light light;
    [HideInInspector]
    public ParticleSystem pSys;
    [HideInInspector]
    public SpriteRenderer bgRenderer, iconRenderer, shadowRenderer;

    public bool useAnimEffect = true;
    /// <summary>
    /// Both flags start true, so Update does nothing until InitCardSettings clears them.
    /// </summary>
    public bool spawnPlayed = true;
    public bool flipPlayed = true;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
                _prefab = ChaosBundle.Get("Assets/Prefabs/Items/Arcana.prefab");

            return _prefab;
        }
    }

    // enemy name, offset
    private static Dictionary<string, float> _enemyOffsets;
    /// <summary>
    /// Built lazily on first access; InitEnemyOffsets adds one entry, "Lancer" at 0.125.
    /// </summary>
    private static Dictionary<string, float> EnemyOffsets
    {
        get
        {
            if (_enemyOffsets == null)
                InitEnemyOffsets();

            return _enemyOffsets;
        }
    }

    // Use this for initialization
    void Awake()
    {
        anim = GetComponent<Animator>();
        animEffect = GetComponent<AnimEffect>();
        // transform.Find returns null for a missing child, and calling GetComponent on that null
        // throws, so the prefab must contain all five of these paths.
        bgRenderer = transform.Find("BGSprite").GetComponent<SpriteRenderer>();
        iconRenderer = transform.Find("IconSprite").GetComponent<SpriteRenderer>();
        shadowRenderer = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
        pSys = transform.Find("BGSprite/AuraEmitter").GetComponent<ParticleSystem>();
        light = transform.Find("Light").GetComponent<Light>();
    }

    void Start()
    {
        if (autoPlaySpawn)
            Spawn();
    }

    public void Spawn()
    {
        if (useAnimEffect)
        {
            animEffect.ignoreAnimCheck = true;
            animEffect.PlayAnim("Spawn");
        }
        else
        {
            anim.Play("Spawn");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The else-if keeps the flip stage from running in the same frame as the spawn stage; it
        // can start no earlier than the frame after spawnPlayed is set.
        if (!spawnPlayed && anim.AnimPlayed(1f))
        {
            spawnPlayed = true;
            if (useAnimEffect)
                animEffect.PlayAnim("SpinToFrontEntity");
            else
                anim.Play("Spawn");
        }
        else if (!flipPlayed && anim.AnimPlayed(1.25f))
        {
            flipPlayed = true;
            if (useAnimEffect)
            {
                animEffect.ignoreAnimCheck = false;
                animEffect.PlayAnim("SummonEntity");
            }
            else
            {
                anim.Play("Spawn");
            }

            SoundManager.PlayAudioWithDistance("Teleport", transform.position, maxDistFromListener: 24f);
            CameraController.ShakeCamera();

            if (objRef != null)
                objRef.SetActive(true);

            // Random.Range with ints excludes its upper bound, so 4 to 7 particles are emitted.
            pSys.Emit(UnityEngine.Random.Range(4, 8));
        }
    }

    private static void InitEnemyOffsets()
    {
        _enemyOffsets = new Dictionary<string, float>();
        _enemyOffsets["Lancer"] = 0.125f;
    }

    public void InitCardSettings(Entity entityScript = null, GameObject objRef = null, SpriteRenderer objSpriteRenderer = null, ElementType element = ElementType.Neutral,
        Vector3? objPos = null, int paletteIndexOverride = -1)
    {
        // Position changes only when a value is passed; null leaves the card where it is.
        if (objPos != null)
            transform.position = objPos.Value;

        this.entityScript = entityScript;
        this.objRef = objRef;
        InitSpriteRenderer(objSpriteRenderer);
        spawnPlayed = false;
        flipPlayed = false;
    }

    public void InitSpriteRenderer(SpriteRenderer parentRenderer, Vector3? offset = null)
    {
        // With no source renderer or material, the icon keeps its current sprite, material and
        // position.
        if (parentRenderer == null || parentRenderer.material == null)
            return;

        // Sources without a _Palette property get the plain masked material. Palette-swapped
        // sources pass on their palette texture, count and index so the icon shows the same
        // colours.
        if (!parentRenderer.material.HasProperty("_Palette"))
        {
            iconRenderer.material = Globals.SpriteDiffuseMasked;
        }
        else
        {
            iconRenderer.material = Globals.PaletteSwapMasked;
            iconRenderer.material.SetTexture("_Palette", parentRenderer.material.GetTexture("_Palette"));
            iconRenderer.material.SetFloat("_PaletteCount", parentRenderer.material.GetFloat("_PaletteCount"));
            iconRenderer.material.SetFloat("_PaletteIndex", parentRenderer.material.GetFloat("_PaletteIndex"));
        }
        iconRenderer.sprite = parentRenderer.sprite;
        // Scale comes from the source renderer's parent transform, so the source renderer needs a
        // parent.
        iconRenderer.transform.localScale = parentRenderer.transform.parent.transform.localScale;

        if (iconRenderer.material.HasProperty("_OutlineColor"))
            iconRenderer.material.SetColor("_OutlineColor", cardOutlineColor);
        if (iconRenderer.material.HasProperty("_OutlineColor2"))
            iconRenderer.material.SetColor("_OutlineColor2", cardOutlineColor2);

        iconRenderer.color = parentRenderer.color;

        float spritePivot = iconRenderer.sprite.pivot.y / iconRenderer.sprite.pixelsPerUnit;
        float spriteHeight = iconRenderer.sprite.rect.size.y / iconRenderer.sprite.pixelsPerUnit;
        // Centres the sprite in a 3.0625-unit-tall area, lifted by 0.25 and by the pivot height.
        // For example, a 32-pixel-tall sprite at 16 pixels per unit with pivot y 0 gives 0.25 + 0
        // + (3.0625 - 2) / 2 = 0.78125.
        Vector3 spriteOffset = new Vector3(0, 0.25f + spritePivot + (3.0625f - spriteHeight) / 2f);
        if (offset != null)
            spriteOffset = offset.Value;
        iconRenderer.transform.localPosition = spriteOffset;
    }
}
