/*
 * Draws a headgear sprite on an entity's head and keeps a per-entity stack so only the most
 * recently equipped piece is shown. Initialize must run first: it caches the parent's renderer and
 * head position, sets initialized and equips, which pushes the piece onto the static stack and
 * hides the previous top. Each LateUpdate hides or shows the piece from the parent's death state
 * and sprite visibility. It then picks the sprite slot and flip for the facing or override
 * direction, and copies flash, outline and sorting data from the parent sprite.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System.Collections.Generic;
using UnityEngine;

public class Headgear : MonoBehaviour
{
    /// <summary>
    /// Starts true, so LateUpdate does nothing until Equip clears it; Hide with disable true sets
    /// it again, as when another piece is stacked on top.
    /// </summary>
    [HideInInspector]
    public bool disabled = true;
    /// <summary>
    /// True while the Hidden animation plays; facing and material mirroring are skipped while set,
    /// and LateUpdate may Show the piece again.
    /// </summary>
    [HideInInspector]
    public bool hidden = true;
    private string ID = "UndefinedHeadgear";

    /// <summary>
    /// Per entity, the list is in equip order and its last element is the visible piece. It is
    /// created lazily by EquippedHeadgearList.
    /// </summary>
    private static Dictionary<Entity, List<Headgear>> _equippedHeadgearList;
    private Animator anim;
    private bool initialized = false;
    private bool destroyOnHide;
    private Entity parentEntity;
    private SpriteRenderer parentSprite;
    /// <summary>
    /// Slots as used below: 0 up, 1 side (left and right differ only by scale), 2 down, 3
    /// up-diagonal, 4 down-diagonal. Slot 2 must exist because InitHeadGearSprites reads it.
    /// </summary>
    public Sprite[] spriteVariations;
    /// <summary>
    /// Marks the non-null slots, so SetOverrideDirection can reject override directions that have
    /// no sprite.
    /// </summary>
    private bool[] spriteVarAvailable;
    private SpriteRenderer spriteRenderer;
    private SortSpriteLayer spriteSorter;
    private string initialSpriteSortingLayer;
    private float initialYOffset;
    private HeadPosition parentHeadPos;
    private ThrownItem parentThrownItem;
    private ChaosQuickStopwatch hideTimer;
    private ChaosQuickStopwatch equipTimer;
    private ChaosQuickStopwatch enableTimer;
    private static Vector3 leftScale = new Vector3(-1, 1, 1);
    /// <summary>
    /// Starts as Down to match the initial slot-2 sprite, so a down-facing parent needs no
    /// reassignment on the first frame.
    /// </summary>
    private FacingDirection lastFacingDir = FacingDirection.Down;
    private float hideFlashTime = 0.0333f;
    private float hideFadeOutTime = 0.5f;
    private float equipFlashTime = 0.0333f;
    private float equipTime = 0.15f;

    public static System.Collections.Generic.Dictionary<Entity, List<Headgear>> EquippedHeadgearList
    {
        get
        {
            if (_equippedHeadgearList == null)
            {
                _equippedHeadgearList = new System.Collections.Generic.Dictionary<Entity, List<Headgear>>();
            }
            return _equippedHeadgearList;
        }
    }
    //------------------------------------------------------
    private void Awake()
    {
        // Requires an Animator on this object and a child named "Sprite" with a SpriteRenderer.
        anim = GetComponent<Animator>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();

    }

    public void Initialize(Entity parentEntity, string ID, Transform newParent = null)
    {
        this.ID = ID;
        this.parentEntity = parentEntity;
        if (newParent != null)
        {
            transform.SetParent(newParent);
        }
        // Zeroing the local position puts the piece exactly at its parent transform, such as the
        // head position HeadgearItem spawns it under.
        transform.localPosition = Vector3.zero;

        InitHeadGearSprites();
        this.parentSprite = parentEntity.spriteRenderer;
        parentHeadPos = parentEntity.GetComponentInChildren<HeadPosition>();
        parentThrownItem = parentEntity.transform.GetComponent<ThrownItem>();

        initialized = true;

        Equip();
    }
    private void InitHeadGearSprites()
    {
        // Starts on the down sprite, consistent with lastFacingDir.
        spriteRenderer.sprite = spriteVariations[2];
        spriteSorter = spriteRenderer.transform.GetComponent<SortSpriteLayer>();
        spriteVarAvailable = new bool[spriteVariations.Length];
        for (int i = 0; i < spriteVarAvailable.Length; i++)
        {
            spriteVarAvailable[i] = (spriteVariations[i] != null);
        }
    }

    /// <summary>
    /// Remove mode drops curHeadgear and, if it was on top, re-equips the new top with skipUpdate
    /// so it is not pushed again. Add mode moves curHeadgear to the end and disables the previous
    /// top. Example: [A,B] plus C gives B hidden and [A,B,C]; removing C gives [A,B] with B shown
    /// again; removing A from [A,B,C] just drops it.
    /// </summary>
    public static void UpdateEquippedHeadgearList(Entity parentEntity, Headgear curHeadgear, bool remove = false)
    {
        if (!EquippedHeadgearList.ContainsKey(parentEntity))
        {
            EquippedHeadgearList[parentEntity] = new List<Headgear>();
        }

        List<Headgear> equippedSet = EquippedHeadgearList[parentEntity];
        // Unity's overloaded == treats destroyed objects as null, so destroyed pieces are purged
        // before the list is indexed.
        equippedSet.RemoveAll(headgear => headgear == null);
        if (remove)
        {
            // With a single entry there is no piece below to re-equip.
            if (equippedSet.Count == 1)
            {
                equippedSet.Remove(curHeadgear);
                return;
            }
            if (equippedSet.IndexOf(curHeadgear) == equippedSet.Count - 1 && equippedSet.Count > 1)
            {
                equippedSet.Remove(curHeadgear);
                equippedSet[equippedSet.Count - 1].Equip(true);
                return;
            }
            equippedSet.Remove(curHeadgear);
            return;
        }

        // Re-equipping a piece already in the list moves it to the top instead of adding a
        // duplicate.
        if (equippedSet.Contains(curHeadgear))
        {
            equippedSet.Remove(curHeadgear);
        }
        if (equippedSet.Count > 0)
        {
            // Disabled as well as hidden, so its LateUpdate cannot show it again while it is
            // covered.
            equippedSet[equippedSet.Count - 1].Hide(false, true);
        }
        equippedSet.Add(curHeadgear);
    }
    //------------------------------------------------------
    private void Show(bool equip = false)
    {
        hidden = false;
        if (equip)
        {
            // Layer -1 with normalized time 0 restarts the state from its first frame even if it
            // is already playing.
            anim.Play("Equip", -1, 0f);
        }
        else
        {
            anim.Play("Idle", -1, 0f);
        }
    }
    private void OnDisable()
    {
        // Deactivation plays Hidden but keeps the current disabled flag, so a covered piece stays
        // disabled and a visible one can reappear later.
        bool isDisabled = this.disabled;
        Hide(false, isDisabled);
    }
    /// <summary>
    /// skipUpdate is true only when the stack itself re-equips a piece, which avoids a recursive
    /// push.
    /// </summary>
    public void Equip(bool skipUpdate = false)
    {
        disabled = false;
        if (!skipUpdate)
        {
            UpdateEquippedHeadgearList(parentEntity, this);
        }
        Show(true);
    }
    /// <summary>
    /// With destroyOnHide, the piece leaves the stack first so the one below is re-equipped, and
    /// then it is destroyed. With disable false it is only hidden, and LateUpdate may show it
    /// again.
    /// </summary>
    public void Hide(bool destroyOnHide = false, bool disable = false)
    {
        if (!this.gameObject)
        {
            return;
        }
        disabled = disable;
        hidden = true;
        if (destroyOnHide)
        {
            UpdateEquippedHeadgearList(parentEntity, this, true);
        }

        this.destroyOnHide = destroyOnHide;
        anim.Play("Hidden", -1, 0f);
        if (destroyOnHide)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Maps the head position's override vector to a sprite slot. It returns false when there is no
    /// override, the vector matches no case, or the slot is empty, and SetFacingDirection then uses
    /// the entity's facing. Example: UpRight or UpLeft gives slot 3.
    /// </summary>
    public bool SetOverrideDirection()
    {
        if (parentHeadPos == null || parentHeadPos.dirOverride == Vector2.zero)
        {
            return false;
        }
        int spriteSet = -1;
        if (parentHeadPos.dirOverride == Globals.Vector2UpRight || parentHeadPos.dirOverride == Globals.Vector2UpLeft)
        {
            spriteSet = 3;
        }
        else if (parentHeadPos.dirOverride == Globals.Vector2DownRight || parentHeadPos.dirOverride == Globals.Vector2DownLeft)
        {
            spriteSet = 4;
        }
        else if (parentHeadPos.dirOverride == Vector2.down)
        {
            spriteSet = 2;
        }
        else if (parentHeadPos.dirOverride == Vector2.right || parentHeadPos.dirOverride == Vector2.left)
        {
            spriteSet = 1;
        }
        else if (parentHeadPos.dirOverride == Vector2.up)
        {
            spriteSet = 0;
        }
        // An unmatched vector leaves spriteSet at -1, and an array shorter than 5 rejects the
        // diagonal slots.
        if (spriteSet < 0 || spriteSet >= spriteVarAvailable.Length || !spriteVarAvailable[spriteSet])
        {
            return false;
        }

        spriteRenderer.sprite = spriteVariations[spriteSet];
        // With useOverrideX, a negative x mirrors the sprite and any other x resets the scale,
        // replacing the flip set by SetFacingDirection.
        if (parentHeadPos.useOverrideX)
        {
            if (parentHeadPos.dirOverride.x >= 0)
            {
                spriteRenderer.transform.localScale = Vector3.one;
            }
            else
            {
                spriteRenderer.transform.localScale = leftScale;
            }
        }
        // Neutral as a marker makes the facing switch reassign the sprite once the override ends,
        // unless the entity itself faces Neutral.
        lastFacingDir = FacingDirection.Neutral;
        return true;
    }
    public void SetFacingDirection()
    {
        if (disabled || hidden)
        {
            return;
        }
        if (parentEntity != null)
        {
            // With flipX, only Left keeps normal scale and every other facing is mirrored. Without
            // it, the scale is always reset, so Left and Right share slot 1 and differ only here.
            if (parentHeadPos != null && parentHeadPos.flipX)
            {
                if (parentEntity.facingDirection == FacingDirection.Left)
                {
                    spriteRenderer.transform.localScale = Vector3.one;
                }
                else
                {
                    spriteRenderer.transform.localScale = leftScale;
                }
            }
            else
            {
                spriteRenderer.transform.localScale = Vector3.one;
            }

            if (SetOverrideDirection())
            {
                return;
            }

            // The flip is recomputed every frame, but the sprite is only swapped when the facing
            // changes.
            if (parentEntity.facingDirection == lastFacingDir)
            {
                return;
            }
            switch (parentEntity.facingDirection)
            {
                case FacingDirection.Up:
                    spriteRenderer.sprite = spriteVariations[0];
                    break;
                case FacingDirection.Right:
                    spriteRenderer.sprite = spriteVariations[1];
                    break;
                case FacingDirection.Down:
                    spriteRenderer.sprite = spriteVariations[2];
                    break;
                case FacingDirection.Left:
                    spriteRenderer.sprite = spriteVariations[1];
                    break;
                case FacingDirection.Neutral:
                    spriteRenderer.sprite = spriteVariations[2];
                    break;
                default:
                    break;
            }
            lastFacingDir = parentEntity.facingDirection;
        }
    }
    public void MirrorParentSprite()
    {
        if (disabled || hidden)
        {
            return;
        }

        // Copying the shader values every frame makes hit flashes and outlines on the body also
        // appear on the headgear.
        spriteRenderer.material.SetVector("_FlashColor", parentSprite.material.GetVector("_FlashColor"));
        spriteRenderer.material.SetFloat("_FlashAmount", parentSprite.material.GetFloat("_FlashAmount"));
        spriteRenderer.material.SetColor("_OutlineColor", parentSprite.material.GetColor("_OutlineColor"));
        spriteRenderer.sortingLayerName = parentSprite.sortingLayerName;
        if (parentHeadPos != null)
        {
            // The offset is the negated head height; a head at local y 1.2 gives -1.2.
            spriteSorter.yValueOffset = -parentHeadPos.transform.localPosition.y;
        }
    }
    public void LateUpdate()
    {
        if (!initialized || disabled)
        {
            return;
        }
        // A hidden piece stays hidden on a dead parent; without this check, the visibility test
        // below would show it again.
        if (hidden && parentEntity.currentStateName.Contains("Dead"))
        {
            return;
        }
        // A visible piece hides once the parent is dead and its animator reports AnimPlayed(0.1f).
        if (!hidden && parentEntity.currentStateName.Contains("Dead") && this.parentEntity.anim.AnimPlayed(0.1f))
        {
            Hide();
            return;
        }
        if (!hidden)
        {
            if (!this.parentSprite.enabled || !this.parentSprite.gameObject.activeSelf || this.parentSprite.sprite == null)
            {
                Hide();
                return;
            }
        }
        // The piece reappears in Idle, not Equip, once the parent sprite is visible again.
        if (hidden && this.parentSprite.enabled && this.parentSprite.gameObject.activeSelf && this.parentSprite.sprite != null)
        {
            Show();
        }
        SetFacingDirection();
        MirrorParentSprite();
    }
}
