/*
 * Builds one railing tile from its RailingType: the main sprite, a floor BoxCollider2D and, on
 * corner pieces only, optional connector sprites and colliders toward neighbouring railings. A
 * static table maps each type to a sprite variation index, a floor collider position and size, and
 * a sprite offset. Awake caches the named child objects, and both Start and the railingType setter
 * run InitRailingType, which reapplies the whole layout each time. The four connection flags are
 * read only there and only matter for the four corner types.
 */
using System.Collections.Generic;
using UnityEngine;

public class Railing : MonoBehaviour {
    /// <summary>
    /// Each Top and Bot pair shares a sprite index and collider size and differs in floor collider
    /// y (0.25 against 0.75) and sprite y offset (0 against 0.1875); Left and Right vertical pieces
    /// differ only in collider x (0.625 against 0.375).
    /// </summary>
    public enum RailingType {
        TopLeftCorner,
        TopRightCorner,
        TopHorizontalCenter,
        TopHorizontalConnector,
        BotLeftCorner,
        BotRightCorner,
        BotHorizontalCenter,
        BotHorizontalConnector,
        LeftVerticalCenter,
        LeftVerticalConnector,
        RightVerticalCenter,
        RightVerticalConnector
    }

    /// <summary>
    /// One row of the layout table, in local units: spriteIndex is the variation passed to the
    /// ElementalSpriteSelector, spritePos is the RailingSprite child's local position, and the
    /// floorCol values place and size the floor collider.
    /// </summary>
    public struct RailingParams {
        public Vector2 spritePos;
        public Vector2 floorColPos;
        public Vector2 floorColSize;
        public int spriteIndex;

        public RailingParams(int spriteIndex, Vector2 floorColPos, Vector2 floorColSize, Vector2 spritePos) {
            this.spriteIndex = spriteIndex;
            this.floorColPos = floorColPos;
            this.floorColSize = floorColSize;
            this.spritePos = spritePos;
        }
    }

    // Some settings
    public bool hasBotConnection;
    /// <summary>
    /// Changing any of these connection flags has no visible effect until InitRailingType runs
    /// again.
    /// </summary>
    public bool hasTopConnection;
    public bool hasRightConnection;
    public bool hasLeftConnection;
    /// <summary>
    /// Writing this backing field directly, as the inspector does, skips InitRailingType; only the
    /// property below reapplies the layout.
    /// </summary>
    public RailingType _railingType;

    /// <summary>
    /// Setting the type rebuilds sprites and colliders at once, so the piece can be retyped at
    /// runtime.
    /// </summary>
    public Railing.RailingType railingType {
        get { return _railingType; }
        set {
            _railingType = value;
            InitRailingType();
        }
    }

    // Needed components & references
    public Sprite[] railingSprites;

    /// <summary>
    /// Supplies the sprite for each variation index and must be on this same GameObject.
    /// </summary>
    ElementalSpriteSelector eleSpriteSel;

    // Transforms
    [HideInInspector]
    public SpriteRenderer spriteRenderer;

    [HideInInspector]
    public SpriteRenderer botConRenderer;

    [HideInInspector]
    public SpriteRenderer topConRenderer;

    [HideInInspector]
    public SpriteRenderer rightConRenderer;
    [HideInInspector]
    public SpriteRenderer leftConRenderer;

    [HideInInspector]
    public Transform spriteRendererTrans;

    [HideInInspector]
    public Transform floorColliderTrans;

    [HideInInspector]
    public Transform topConColliderTrans;

    [HideInInspector]
    public Transform botConColliderTrans;

    [HideInInspector]
    public Transform rightConSpriteTrans;
    [HideInInspector]
    public Transform leftConSpriteTrans;

    // Colliders
    [HideInInspector]
    public BoxCollider2D floorCollider;

    [HideInInspector]
    public BoxCollider2D botConCollider;

    [HideInInspector]
    public BoxCollider2D topConCollider;

    // Collider size constants
    public static Vector2 horColSize = new Vector2(0.75f, 0.5625f);
    /// <summary>
    /// Corners use the 0.75-wide horColSize: a left corner centred at x 0.625 spans 0.25 to 1.0, a
    /// right corner at 0.375 spans 0 to 0.75, while the full sizes cover a whole unit in one axis.
    /// </summary>
    public static Vector2 horColSizeFull = new Vector2(1f, 0.5625f);
    public static Vector2 vertColSizeFull = new Vector2(0.75f, 1f);

    [HideInInspector]
    public SortSpriteLayer botConSorter;
    
    [HideInInspector]
    public SortSpriteLayer spriteSorter;

    /// <summary>
    /// Holds one entry for every RailingType value and is shared by all railings.
    /// </summary>
    public static Dictionary<RailingType, RailingParams> railingParamDict;

    /// <summary>
    /// Runs once for the class before first use, so the table exists before any Awake or setter
    /// reads it.
    /// </summary>
    static Railing() {
        Dictionary<RailingType, RailingParams> paramDict = new Dictionary<RailingType, RailingParams>();

        // Corners
        paramDict.Add(RailingType.TopLeftCorner, new RailingParams(0, new Vector2(0.625f, 0.25f), horColSize, Vector2.zero));
        paramDict.Add(RailingType.BotLeftCorner, new RailingParams(0, new Vector2(0.625f, 0.75f), horColSize, new Vector2(0, 0.1875f)));
        paramDict.Add(RailingType.TopRightCorner, new RailingParams(0, new Vector2(0.375f, 0.25f), horColSize, Vector2.zero));
        paramDict.Add(RailingType.BotRightCorner, new RailingParams(0, new Vector2(0.375f, 0.75f), horColSize, new Vector2(0, 0.1875f)));

        // Horizontal variations
        paramDict.Add(RailingType.TopHorizontalCenter, new RailingParams(1, new Vector2(0.5f, 0.25f), horColSizeFull, Vector2.zero));
        paramDict.Add(RailingType.BotHorizontalCenter, new RailingParams(1, new Vector2(0.5f, 0.75f), horColSizeFull, new Vector2(0, 0.1875f)));
        paramDict.Add(RailingType.TopHorizontalConnector, new RailingParams(2, new Vector2(0.5f, 0.25f), horColSizeFull, Vector2.zero));
        paramDict.Add(RailingType.BotHorizontalConnector, new RailingParams(2, new Vector2(0.5f, 0.75f), horColSizeFull, new Vector2(0, 0.1875f)));

        // Vertical variations
        paramDict.Add(RailingType.LeftVerticalCenter, new RailingParams(3, new Vector2(0.625f, 0.5f), vertColSizeFull, Vector2.zero));
        paramDict.Add(RailingType.LeftVerticalConnector, new RailingParams(4, new Vector2(0.625f, 0.5f), vertColSizeFull, Vector2.zero));
        paramDict.Add(RailingType.RightVerticalCenter, new RailingParams(3, new Vector2(0.375f, 0.5f), vertColSizeFull, Vector2.zero));
        paramDict.Add(RailingType.RightVerticalConnector, new RailingParams(4, new Vector2(0.375f, 0.5f), vertColSizeFull, Vector2.zero));

        railingParamDict = paramDict;
    }

    private void Awake() {
        InitComponents();
    }

    /// <summary>
    /// Children are found by exact name; if a named child is absent, transform.Find returns null
    /// and the following GetComponent call throws.
    /// </summary>
    private void InitComponents() {
        eleSpriteSel = GetComponent<ElementalSpriteSelector>();

        // Cache transforms
        spriteRendererTrans = transform.Find("RailingSprite");
        spriteRenderer = spriteRendererTrans.GetComponent<SpriteRenderer>();
        spriteSorter = spriteRendererTrans.GetComponent<SortSpriteLayer>();

        floorColliderTrans = transform.Find("RailingFloorCollider");
        floorCollider = floorColliderTrans.GetComponent<BoxCollider2D>();

        topConRenderer = transform.Find("RailingTopConSprite").GetComponent<SpriteRenderer>();
        botConRenderer = transform.Find("RailingBotConSprite").GetComponent<SpriteRenderer>();
        botConSorter = botConRenderer.GetComponent<SortSpriteLayer>();

        botConColliderTrans = transform.Find("RailingBotConCollider");
        botConCollider = botConColliderTrans.GetComponent<BoxCollider2D>();
        topConColliderTrans = transform.Find("RailingTopConCollider");
        topConCollider = topConColliderTrans.GetComponent<BoxCollider2D>();

        rightConSpriteTrans = transform.Find("RailingRightConSprite");
        leftConSpriteTrans = transform.Find("RailingLeftConSprite");

        rightConRenderer = rightConSpriteTrans.GetComponent<SpriteRenderer>();
        leftConRenderer = leftConSpriteTrans.GetComponent<SpriteRenderer>();
    }

    private void Start() {
        InitRailingType();
    }

    public void InitRailingType() {
        // If anything is null then assume there is no children and try to init again
        if (spriteRendererTrans == null || spriteRenderer == null || botConRenderer == null ||
            floorColliderTrans == null || floorCollider == null ||
            botConColliderTrans == null || botConCollider == null || botConSorter == null ||
            topConColliderTrans == null || topConCollider == null || 
            rightConRenderer == null || leftConRenderer == null || rightConSpriteTrans == null || leftConSpriteTrans == null ||
            topConRenderer == null || eleSpriteSel == null) {
            // A missing reference means InitRailingType ran before Awake, for example through the
            // setter, so the lookups are done here instead.
            InitComponents();
        }

        // Every enum value has an entry, so this only returns early for a type cast from an
        // out-of-range integer.
        if (!railingParamDict.ContainsKey(railingType)) {
            return;
        }

        RailingParams conf = railingParamDict[railingType];

        // First initialize floor collider
        if (!eleSpriteSel.initialized) {
            // The selector is initialized on demand because this may run before the selector's own
            // setup.
            eleSpriteSel.Initialize();
        }

        // Corners use index 0, horizontal pieces 1 or 2, vertical pieces 3 or 4.
        spriteRenderer.sprite = eleSpriteSel.GetSpriteForVariation(conf.spriteIndex);
        spriteRendererTrans.localPosition = conf.spritePos;

        // Fix the perspective when mirorring the sprites
        if(conf.spriteIndex == 0 && UnityEngine.Random.value > 0.5f) {
            // Half of the corner sprites are mirrored at random: scale x becomes -1 and x moves
            // one unit right, so a sprite at local x 0 ends at x 1.
            spriteRendererTrans.localPosition = new Vector3(spriteRendererTrans.localPosition.x+1f, spriteRendererTrans.localPosition.y, spriteRendererTrans.localPosition.z);
            spriteRendererTrans.localScale = new Vector3(-1f, spriteRendererTrans.localScale.y, spriteRendererTrans.localScale.z);
        } else {
            // Resetting scale here undoes a flip left from an earlier run on the same object.
            spriteRendererTrans.localScale = new Vector3(1f, spriteRendererTrans.localScale.y, spriteRendererTrans.localScale.z);
        }

        // For BotLeftCorner the collider goes to (0.625, 0.75) with size 0.75 by 0.5625.
        floorColliderTrans.localPosition = conf.floorColPos;
        floorCollider.size = conf.floorColSize;

        // Secondly, disable any unneccessary colliders
        if (hasBotConnection && (railingType == RailingType.TopLeftCorner || 
                railingType == RailingType.TopRightCorner || 
                railingType == RailingType.BotLeftCorner || 
                railingType == RailingType.BotRightCorner)) {
            // Show sprite
            botConRenderer.gameObject.SetActive(true);
            // Each corner links to the floor position of the diagonally opposite corner type; only
            // bottom corners keep this collider enabled.
            botConCollider.enabled = true;
            // Vector2.zero converts implicitly to a Vector3 with z 0.
            Vector3 botConColliderPos = Vector2.zero;

            // Top corners put the bottom connector sprite at y -0.9375 and bottom corners at
            // -0.6875, 0.25 higher; x is kept.
            Vector2 newPos = new Vector2(botConRenderer.transform.localPosition.x, -0.9375f);
            Vector2 newPos2 = new Vector2(botConRenderer.transform.localPosition.x, -0.6875f);

            // Example: BotLeftCorner takes TopRightCorner's floor position (0.375, 0.25) and
            // leaves the collider enabled, whereas TopLeftCorner takes BotRightCorner's (0.375,
            // 0.75) but disables it.
            switch (railingType) {
                case RailingType.TopLeftCorner:
                    botConColliderPos = railingParamDict[RailingType.BotRightCorner].floorColPos;
                    botConCollider.enabled = false;
                    botConRenderer.transform.localPosition = newPos;
                    break;
                case RailingType.TopRightCorner:
                    botConColliderPos = railingParamDict[RailingType.BotLeftCorner].floorColPos;
                    botConCollider.enabled = false;
                    botConRenderer.transform.localPosition = newPos;
                    break;
                case RailingType.BotLeftCorner:
                    botConColliderPos = railingParamDict[RailingType.TopRightCorner].floorColPos;
                    botConRenderer.transform.localPosition = newPos2;
                    break;
                case RailingType.BotRightCorner:
                    botConColliderPos = railingParamDict[RailingType.TopLeftCorner].floorColPos;
                    botConRenderer.transform.localPosition = newPos2;
                    break;
            }

            // The Vector2 floor position becomes a Vector3 with z 0 before this assignment.
            botConColliderTrans.localPosition = botConColliderPos;
        } else {
            botConRenderer.gameObject.SetActive(false);
            botConCollider.enabled = false;
            // Without a bottom connection the unused collider is parked on the floor collider's
            // position.
            botConColliderTrans.localPosition = floorColliderTrans.localPosition;
        }

        // Only the top corners move and enable the top collider, each onto the opposite bottom
        // corner's floor position; bottom corners show just the sprite.
        if(hasTopConnection && (railingType == RailingType.TopLeftCorner || 
                railingType == RailingType.TopRightCorner || 
                railingType == RailingType.BotLeftCorner || 
                railingType == RailingType.BotRightCorner)) {
            Vector3 pos = Vector3.zero;

            switch (railingType) {
                case RailingType.TopLeftCorner:
                    pos = railingParamDict[RailingType.BotRightCorner].floorColPos;
                    topConCollider.enabled = true;
                    topConColliderTrans.localPosition = pos;
                    break;
                case RailingType.TopRightCorner:
                    pos = railingParamDict[RailingType.BotLeftCorner].floorColPos;
                    topConCollider.enabled = true;
                    topConColliderTrans.localPosition = pos;
                    break;
            }

            topConRenderer.enabled = true;
            // Bottom corners raise the connector to 2.0625, 0.1875 above 1.875, matching their
            // sprite offset in the table.
            topConRenderer.transform.localPosition = new Vector3(topConRenderer.transform.localPosition.x, 1.875f);

            if (railingType == RailingType.BotLeftCorner || railingType == RailingType.BotRightCorner) {
                topConRenderer.transform.localPosition = new Vector3(topConRenderer.transform.localPosition.x, 2.0625f);
            }

        } else {
            topConRenderer.enabled = false;
            topConCollider.enabled = false;
            // The disabled top collider is reset to the local origin.
            topConColliderTrans.localPosition = Vector3.zero;
        }

        if(hasRightConnection && (railingType == RailingType.TopLeftCorner || 
                railingType == RailingType.TopRightCorner || 
                railingType == RailingType.BotLeftCorner || 
                railingType == RailingType.BotRightCorner)) {
            rightConRenderer.enabled = true;
            // The side connector keeps its x and follows the main sprite's y, so it reads 0.1875
            // on bottom corners and 0 on top corners.
            rightConSpriteTrans.localPosition = new Vector2(rightConSpriteTrans.localPosition.x, spriteRendererTrans.localPosition.y);
        } else {
            rightConRenderer.enabled = false;
        }

        if(hasLeftConnection && (railingType == RailingType.TopLeftCorner || 
                railingType == RailingType.TopRightCorner || 
                railingType == RailingType.BotLeftCorner || 
                railingType == RailingType.BotRightCorner)) {
            leftConRenderer.enabled = true;
            // Same rule as the right connector: only y is taken from the main sprite.
            leftConSpriteTrans.localPosition = new Vector2(leftConSpriteTrans.localPosition.x, spriteRendererTrans.localPosition.y);
        } else {
            leftConRenderer.enabled = false;
        }
    }
}
