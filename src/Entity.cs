/*
 * Defines the shared base behaviour for game characters: it caches sibling and child components,
 * tracks which grid tile the entity stands on, drives an optional state machine every frame, and
 * provides static helpers for facing, line of sight, target search, path following and free-spot
 * lookup. Awake caches components through InitComponents and subscribes to level regeneration.
 * Update then runs the current FSM state, fixes the sprite's x scale, ticks damage-over-time and
 * records the tile position. The tile grid and world transform are static, so every entity shares
 * them. Nested FallState, DeadState, FrozenState and HurtState are ready-made FSM states that read
 * and restore fields on their parent Entity.
 */
using System.Collections;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Entity : MonoBehaviour
{
    /// <summary>
    /// Static, so one grid is shared by every entity; RecordTilePos rebinds it from the level
    /// container or an active Room whenever an instance's worldInfoInitialized is false.
    /// </summary>
    [HideInInspector]
    public static TileGrid worldTileGrid;

    /// <summary>
    /// Static origin that RecordTilePos subtracts from the entity position to get row and column;
    /// shared by all entities just like worldTileGrid.
    /// </summary>
    [HideInInspector]
    public static Transform worldTransform;

    /// <summary>
    /// Per-instance flag; scene loads and level generation clear it, which makes the next
    /// RecordTilePos look the world grid up again.
    /// </summary>
    [HideInInspector]
    public bool worldInfoInitialized;

    public int quality;

    /// <summary>
    /// Set to ChaosCollisions.layerAll in Awake and passed to Pathfinder.GetPath in
    /// FindAndTraversePath.
    /// </summary>
    [HideInInspector]
    public int lineOfSightLayerMask;

    /// <summary>
    /// SetXScale and FaceTarget recompute this from facingDirection: it is false only for Left, so
    /// Up and Down count as facing right.
    /// </summary>
    public bool isFacingRight = true;

    public ElementType element = ElementType.Neutral;

    /// <summary>
    /// The transform's position, rotation and scale are captured in Awake; FallState lerps away
    /// from these values and restores them on exit.
    /// </summary>
    [HideInInspector]
    public Vector3 myOrigin;

    [HideInInspector]
    public Vector3 originalRotation;

    [HideInInspector]
    public Vector3 originalScale;

    public bool paused;

    public FacingDirection facingDirection;
    public FacingDirection previousFacingDirection;
    public string currentStateName;

    public FSM fsm;

    public bool elementFromTileSet;

    [HideInInspector]
    public new Rigidbody2D rigidbody2D;

    [HideInInspector]
    public Animator anim;

    [HideInInspector]
    public Movement movement;

    [HideInInspector]
    public Health health;

    [HideInInspector]
    public Fall fall;

    [HideInInspector]
    public Attack attack;

    [HideInInspector]
    public string skillCategory;

    [HideInInspector]
    public Transform hurtBoxTransform;

    [HideInInspector]
    public Collider2D hurtBoxCollider;

    [HideInInspector]
    public GameObject floorContact;

    [HideInInspector]
    public Collider2D floorCollider;

    [HideInInspector]
    public bool disablePreventFallCollider;

    [HideInInspector]
    public CircleCollider2D preventFallCollider;

    [HideInInspector]
    public SpriteRenderer spriteRenderer;

    [HideInInspector]
    public SpriteRenderer shadowSprite;

    [HideInInspector]
    public AnimSpeedHandler animSpeedHandler;

    [HideInInspector]
    public bool multiAnimHurt;

    [HideInInspector]
    public bool ignorePrevHitStunDuration;

    [HideInInspector]
    public float hitStunDurationModifier = 1f;

    [HideInInspector]
    public HeadPosition headPosition;

    [HideInInspector]
    public DoTManager dotManager;

    [HideInInspector]
    public Inventory inventory;

    /// <summary>
    /// One-slot buffer shared by all entities for non-allocating linecasts; HasLineOfSight only
    /// needs to know whether anything was hit, not how many things were.
    /// </summary>
    private static RaycastHit2D[] losResults = new RaycastHit2D[1];
    /// <summary>
    /// Path currently being followed by FindAndTraversePath; set to null after the last waypoint is
    /// reached so that the next call plans a new path.
    /// </summary>
    private Pathfinder.PathObject foundPath;
    /// <summary>
    /// Index of the waypoint in foundPath being moved toward; reset to 0 whenever a new path is
    /// computed.
    /// </summary>
    private int pathIndex;

    /// <summary>
    /// Row and column of the tile under the entity, or -1 when no world grid is available; -1 also
    /// forces the next RecordTilePos to treat the position as changed.
    /// </summary>
    [HideInInspector]
    public int lastTileRow;

    [HideInInspector]
    public int lastTileCol;

    [HideInInspector]
    public BoolVarStat airborneStat = new BoolVarStat(false);

    public StatusEffectEventHandler statusApplyEventHandlers;

    public StatusEffectEventHandler statusRemoveEventHandlers;

    /// <summary>
    /// Handlers receive the element whose status changed; AnnounceStatusEffectEvent sends applies
    /// and removals to separate handler chains.
    /// </summary>
    public delegate void StatusEffectEventHandler(ElementType givenElement);

    /// <summary>
    /// True only when a Movement component exists and its current move speed is above zero, so a
    /// speed of exactly 0 counts as disabled.
    /// </summary>
    public bool MovementEnabled
    {
        get
        {
            return movement != null && movement.moveSpeedStat.CurrentValue > 0f;
        }
    }

    /// <summary>
    /// A true status invokes the apply handlers and a false status invokes the remove handlers;
    /// nothing happens when the chosen chain has no subscribers.
    /// </summary>
    public void AnnounceStatusEffectEvent(ElementType givenElement, bool givenStatus)
    {
        if (givenStatus)
        {
            if (statusApplyEventHandlers != null)
            {
                statusApplyEventHandlers(givenElement);
            }
        }
        else if (statusRemoveEventHandlers != null)
        {
            statusRemoveEventHandlers(givenElement);
        }
    }

    /// <summary>
    /// Records the spawn transform, sets default facing (right, looking down), caches components,
    /// then subscribes to level generation. Derived classes that override this should call the base
    /// so the cached references exist.
    /// </summary>
    public virtual void Awake()
    {
        // This is a global Physics2D setting, so it affects every later query in the game,
        // including the linecasts and raycasts below.
        Physics2D.queriesHitTriggers = true;

        lineOfSightLayerMask = ChaosCollisions.layerAll;

        myOrigin = transform.position;
        originalRotation = transform.eulerAngles;
        originalScale = transform.localScale;
        paused = false;
        isFacingRight = true;
        facingDirection = FacingDirection.Down;

        // Get component references, level elements
        InitComponents();

        // Level specific stuff
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
        // Removing the handler before adding it keeps a single subscription even if Awake runs on
        // an object that already subscribed.
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGenerated;
    }

    /// <summary>
    /// Unsubscribes from both static and component events so a destroyed entity is not called back.
    /// </summary>
    public virtual void OnDestroy()
    {
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
        if (health != null)
        {
            health.evadeEventHandlers -= OnEvade;
        }
    }

    /// <summary>
    /// Runs after Awake, so Level.element is read only once the level data exists; entities flagged
    /// elementFromTileSet take the level's element instead of their serialized one.
    /// </summary>
    public virtual void Start()
    {
        if (elementFromTileSet)
        {
            element = Level.element;
        }
    }

    /// <summary>
    /// The remove-then-add pattern keeps exactly one sceneLoaded subscription across repeated
    /// enable cycles.
    /// </summary>
    public virtual void OnEnable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
    }

    /// <summary>
    /// Clearing the flag makes RecordTilePos rebind the shared grid and transform on this entity's
    /// next Update.
    /// </summary>
    public virtual void OnSceneLoaded(Scene givenScene, LoadSceneMode givenLSM)
    {
        worldInfoInitialized = false;
    }

    public void OnLevelGenerated()
    {
        worldInfoInitialized = false;
    }

    public virtual void OnEvade()
    {
    }

    /// <summary>
    /// Looks up Rigidbody2D, Animator, Health, Movement, Fall and Attack, finds named children for
    /// the hurt box, floor contact and shadow, creates the DoT manager and inventory, and adds a
    /// small prevent-fall collider when one is missing. Subclasses can override it but should keep
    /// the base call.
    /// </summary>
    public virtual void InitComponents()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();

        anim = GetComponent<Animator>();
        if (anim != null)
        {
            animSpeedHandler = new AnimSpeedHandler(anim);
        }

        health = GetComponent<Health>();
        if (health != null)
        {
            health.evadeEventHandlers -= OnEvade;
            health.evadeEventHandlers += OnEvade;
        }

        movement = GetComponent<Movement>();

        hurtBoxTransform = null;
        floorContact = null;
        // Walks every descendant including this transform; when several names match, the last one
        // visited wins. HurtBox and FloorContact use substring matches, while ShadowSprite must
        // match exactly.
        Transform[] colliderTransforms = GetComponentsInChildren<Transform>();
        foreach (Transform trans in colliderTransforms)
        {
            if (trans.name.Contains("HurtBox"))
            {
                hurtBoxTransform = trans;
            }
            if (trans.name.Contains("FloorContact"))
            {
                floorContact = trans.gameObject;
            }
            if (trans.name == "ShadowSprite")
            {
                shadowSprite = trans.GetComponent<SpriteRenderer>();
            }
        }
        // Without a HurtBox child, the entity's own transform stands in as the hurt box, so
        // FaceTarget and GetTargetInfoFromObject still receive a valid position.
        if (hurtBoxTransform == null)
        {
            hurtBoxTransform = transform;
        }
        else
        {
            hurtBoxCollider = hurtBoxTransform.GetComponent<Collider2D>();
        }
        if (floorContact != null)
        {
            floorCollider = floorContact.GetComponent<Collider2D>();
        }

        fall = GetComponent<Fall>();
        attack = GetComponentInChildren<Attack>();

        dotManager = new DoTManager(this);
        inventory = new Inventory(this);

        // Add a prevent fall collider if one isn't there
        if (preventFallCollider == null && !disablePreventFallCollider)
        {
            // Creates a child on the PreventFall layer at the entity's local origin with a 0.05
            // radius circle; TogglePreventFallCollider later enables and disables it.
            var tempGO = new GameObject("PreventFallCollider");
            tempGO.layer = LayerMask.NameToLayer("PreventFall");
            tempGO.transform.SetParent(transform);
            tempGO.transform.localPosition = Vector3.zero;
            preventFallCollider = tempGO.AddComponent<CircleCollider2D>();
            preventFallCollider.radius = 0.05f;
        }

        // transform.Find with a plain name searches direct children only; if there is no child
        // named Sprite, the first SpriteRenderer found on this object or its descendants is used.
        Transform spriteHolder = transform.Find("Sprite");
        if (spriteHolder != null)
        {
            spriteRenderer = spriteHolder.GetComponent<SpriteRenderer>();
        }
        else
        {
            spriteRenderer = transform.GetComponentInChildren<SpriteRenderer>();
        }

        headPosition = GetComponentInChildren<HeadPosition>();
    }

    /// <summary>
    /// Order per frame: FSM state logic, then x-scale flip from the resulting facingDirection, then
    /// damage-over-time ticks, then tile tracking, which may trigger terrain interaction.
    /// </summary>
    public virtual void Update()
    {
        // HANDLE STATE UPDATE
        if (fsm != null)
        {
            // AnyStateUpdate returning true means a global transition took over this frame, so the
            // current state's own Update is skipped; the recorded name is read afterwards so it
            // reflects any change.
            if (!fsm.AnyStateUpdate())
            {
                fsm.currentState.Update();
            }
            currentStateName = fsm.currentState.name;
        }

        // HANDLE X SCALE
        SetXScale();

        dotManager.Update();
        RecordTilePos();
    }

    public virtual void FixedUpdate()
    {

    }

    public virtual void LateUpdate()
    {
        if (fsm != null)
        {
            fsm.currentState.LateUpdate();
        }
    }

    public virtual void Flip()
    {
        Vector3 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
    }

    public virtual void InitDecorations()
    {
        // Custom behavior, can include coloring
    }

    /// <summary>
    /// Converts the world position into a grid row and column relative to the level origin and
    /// calls HandleTerrainInteraction only when the tile changes or the last tile was invalid.
    /// </summary>
    public virtual void RecordTilePos()
    {
        // The level container is preferred; otherwise the first Room-tagged object that is active
        // and has an enabled Room supplies the grid. The flag is set even if nothing was found, so
        // the search is not repeated every frame.
        if (!worldInfoInitialized || worldTransform == null)
        {
            if (Level.levelContainer != null)
            {
                worldTransform = Level.levelContainer.transform;
                worldTileGrid = Level.tileGrid;
            }
            else
            {
                GameObject[] rooms = GameObject.FindGameObjectsWithTag("Room");
                for (int i = 0; i < rooms.Length; i++)
                {
                    Room roomTemp = rooms[i].GetComponent<Room>();
                    if (roomTemp != null &&
                        roomTemp.gameObject.activeSelf &&
                        roomTemp.enabled)
                    {
                        worldTransform = rooms[i].transform;
                        worldTileGrid = roomTemp.tileGrid;
                        break;
                    }
                }
            }

            worldInfoInitialized = true;
        }

        // With no grid, both indices become -1, which marks the entity as off-grid for FallState's
        // pit scan and forces a terrain check once a grid appears.
        if (worldTransform == null || worldTileGrid == null)
        {
            lastTileRow = -1;
            lastTileCol = -1;
            return;
        }

        // Rows grow downward and columns grow rightward from the origin. Example: origin (0,0) and
        // entity at (2.3,-4.6) give row floor(4.6)=4 and column -floor(-2.3)-1 = 3-1 = 2, so x in
        // [2,3) maps to column 2.
        int newTileRow = (int)Mathf.Floor(worldTransform.position.y - transform.position.y);
        int newTileCol = (-(int)Mathf.Floor(worldTransform.position.x - transform.position.x)) - 1; //  -1 offset to index the level grid correctly

        // A negative last index always counts as a change, so the first valid position after a
        // reset triggers terrain handling even if the numbers match.
        if (lastTileRow < 0 ||
            lastTileCol < 0 ||
            (newTileRow != lastTileRow || newTileCol != lastTileCol))
        {
            lastTileRow = newTileRow;
            lastTileCol = newTileCol;

            HandleTerrainInteraction();
        }
    }

    /// <summary>
    /// Called from RecordTilePos on each tile change; it returns early when there is no grid, when
    /// the tile lies outside the grid, or when the entity lacks an enabled fall collider and active
    /// floor contact.
    /// </summary>
    public void HandleTerrainInteraction()
    {
        if (worldTileGrid == null)
        {
            return;
        }

        // Off Grid range (flying enemies)
        if (!worldTileGrid.IsValidTile(lastTileRow, lastTileCol))
        {
            return;
        }

        // Pitfall interactions
        if (fall == null ||
            fall.floorContact == null ||
            fall.fallCol == null ||
            !fall.fallCol.enabled ||
            !fall.floorContact.activeSelf)
        {
            return;
        }
    }

    /// <summary>
    /// Flips only when the sign of localScale.x disagrees with the facing, so calling it every
    /// frame does not toggle back and forth.
    /// </summary>
    public virtual void SetXScale()
    {
        isFacingRight = !(facingDirection == FacingDirection.Left);

        if ((!isFacingRight && transform.localScale.x > 0) ||
             (isFacingRight && transform.localScale.x < 0))
        {
            Flip();
        }
    }

    /// <summary>
    /// Sets this entity's base modifier on Health's ignore-knockback and ignore-hurt stats, and the
    /// hurt-facing flag; calling it with the defaults restores normal reactions. Does nothing
    /// without Health.
    /// </summary>
    public virtual void Endure(bool ignoreKnockback = false, bool ignoreHurtState = false, bool faceHurtDirection = true)
    {
        if (health == null)
        {
            return;
        }
        health.ignoreKnockbackVarStat.Modify(Health.baseIgnoreMod, ignoreKnockback);
        health.ignoreHurtVarStat.Modify(Health.baseIgnoreMod, ignoreHurtState);
        health.faceHurtDirection = faceHurtDirection;
    }

    /// <summary>
    /// Returns false without touching the body when there is no dynamic Rigidbody2D, no Health,
    /// knockback is ignored, the attack is missing or cannot hit-stun, or the knockback vector is
    /// zero; otherwise it returns true.
    /// </summary>
    public virtual bool ApplyKnockback(AttackInfo atkInfo)
    {
        if (rigidbody2D == null ||
            rigidbody2D.bodyType != RigidbodyType2D.Dynamic ||
            health == null ||
            health.IgnoreKnockback ||
            atkInfo == null ||
            !atkInfo.canHitStun ||
            atkInfo.knockbackVector == Vector2.zero
           )
        {
            return false;
        }

        if (!(rigidbody2D.isKinematic ||
             rigidbody2D.bodyType == RigidbodyType2D.Static))
        {
            // The velocity is replaced, not added to, so any current motion is discarded in favour
            // of the knockback vector.
            rigidbody2D.velocity = atkInfo.knockbackVector;
        }

        return true;
    }

    /// <summary>
    /// Matches only the suffix, so a state named RunLeft sets Left; a name with no direction suffix
    /// leaves facingDirection unchanged.
    /// </summary>
    public void SetDirectionByStateName(string direction)
    {
        if (direction.EndsWith("Up"))
        {
            facingDirection = FacingDirection.Up;
        }
        else if (direction.EndsWith("Right"))
        {
            facingDirection = FacingDirection.Right;
        }
        else if (direction.EndsWith("Down"))
        {
            facingDirection = FacingDirection.Down;
        }
        else if (direction.EndsWith("Left"))
        {
            facingDirection = FacingDirection.Left;
        }
    }

    /// <summary>
    /// Picks the dominant axis from source to target. Example: source (0,0), target (3,-1) gives
    /// Right because |3| &gt; |1|, while target (1,-4) gives Down. Ties go to the vertical branch
    /// unless validAxisCount is 2, which always picks Left or Right. The source is the hurt box
    /// when useHurtBox is set.
    /// </summary>
    public FacingDirection FaceTarget(Vector3 targetPosition, int validAxisCount = 4, bool useHurtBox = false)
    {
        Vector3 sourcePosition = useHurtBox ? hurtBoxTransform.position : transform.position;
        Vector2 targetPath = targetPosition - sourcePosition;

        // 2 - X primary axis only
        // OR
        // 4/8 - X Axis is greater than the Y Axis
        if (Mathf.Abs(targetPath.x) > Mathf.Abs(targetPath.y) || validAxisCount == 2)
        {
            // A target directly above or below (equal x) counts as facing right.
            isFacingRight = (targetPosition.x < sourcePosition.x) ? false : true;
            facingDirection = isFacingRight ? FacingDirection.Right : FacingDirection.Left;
        }
        // Align Y Axis
        else
        {
            isFacingRight = true;
            facingDirection = (targetPath.y > 0) ? FacingDirection.Up : FacingDirection.Down;
        }

        return facingDirection;
    }

    /// <summary>
    /// Values other than the four cardinal directions map to Vector2.zero.
    /// </summary>
    public static Vector2 GetFacingDirectionVector(FacingDirection facingDir)
    {
        switch (facingDir)
        {
            case FacingDirection.Up:
                return Vector2.up;

            case FacingDirection.Down:
                return Vector2.down;

            case FacingDirection.Left:
                return Vector2.left;

            case FacingDirection.Right:
                return Vector2.right;

            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// True when a linecast over layerMask hits nothing. A target beyond maxRange is either
    /// rejected or, with adjustToRange, pulled back onto the same line at maxRange distance.
    /// </summary>
    public static bool HasLineOfSight(Vector2 position, Vector2 targetPosition, float maxRange, int layerMask, bool adjustToRange = false)
    {
        if (Vector2.Distance(position, targetPosition) > maxRange)
        {
            if (!adjustToRange)
            {
                return false;
            }

            // Example: position (0,0), target (10,0), maxRange 4 moves the target to (4,0), so
            // only the first 4 units are tested.
            targetPosition = (targetPosition - position).normalized * maxRange + position;
        }

        // LinecastNonAlloc fills the shared one-slot buffer and returns the hit count; zero hits
        // means the sight line is clear.
        return Physics2D.LinecastNonAlloc(position, targetPosition, losResults, layerMask) <= 0;
    }

    /// <summary>
    /// Range is checked first, so the line-of-sight test only runs for targets already within range
    /// and never needs range adjustment.
    /// </summary>
    private static bool TargetInRange(Vector3 position, Vector3 targetPosition, float range, bool requireLOS = false, int LOSLayerMask = 0)
    {
        return ((Vector2.Distance(position, targetPosition) <= range) && (!requireLOS || HasLineOfSight(position, targetPosition, range, LOSLayerMask)));
    }

    /// <summary>
    /// Collects every non-null, non-excluded object within range (and in sight when requireLOS is
    /// set, and Player-tagged when playerTagOnly is set), in list order. Distances use Vector2, so
    /// z is ignored.
    /// </summary>
    public static List<GameObject> GetAllTargetsInRange(List<GameObject> targetList, Vector3 originatorPosition, float range, bool playerTagOnly = false,
                                                     List<GameObject> excludeList = null, GameObject excludeTarget = null, bool requireLOS = false, int LOSLayerMask = 0)
    {
        List<GameObject> targetsInRangeList = new List<GameObject>();

        foreach (GameObject targetGO in targetList)
        {
            if (targetGO == null || targetGO == excludeTarget || (excludeList != null && excludeList.Contains(targetGO)))
            {
                continue;
            }

            if (TargetInRange(originatorPosition, targetGO.transform.position, range, requireLOS, LOSLayerMask))
            {
                if (!playerTagOnly || targetGO.tag == "Player")
                {
                    targetsInRangeList.Add(targetGO);
                }
            }
        }

        // With PvP on, allies are also scanned as candidates unless the given list already is the
        // allies list.
        if (GameController.pvpOn && targetList != GameController.allies)
        {
            targetList = GameController.allies;
            foreach (GameObject targetGO in targetList)
            {
                if (targetGO == null || targetGO == excludeTarget || (excludeList != null && excludeList.Contains(targetGO)))
                {
                    continue;
                }

                if (TargetInRange(originatorPosition, targetGO.transform.position, range, requireLOS, LOSLayerMask))
                {
                    if (!playerTagOnly || targetGO.tag == "Player")
                    {
                        targetsInRangeList.Add(targetGO);
                    }
                }
            }
        }

        return targetsInRangeList;
    }

    /// <summary>
    /// Returns a TargetInfo for the nearest qualifying object, with its distance, or null when the
    /// list is null or nothing qualifies. Filtering matches GetAllTargetsInRange, and allies are
    /// also scanned when PvP is on.
    /// </summary>
    public static TargetInfo GetClosestTarget(List<GameObject> targetList, Vector3 originatorPosition, float range, bool playerTagOnly = false,
                                               List<GameObject> excludeList = null, GameObject excludeTarget = null, bool requireLOS = false, int LOSLayerMask = 0)
    {
        if (targetList == null)
        {
            return null;
        }

        // The starting best distance also caps the search, so a target 9999 or more units away is
        // never chosen even when range is larger.
        float closestRangeFound = 9999;
        float currentRange = 0;
        GameObject closestTargetGO = null;

        foreach (GameObject targetGO in targetList)
        {
            if (targetGO == null || targetGO == excludeTarget || (excludeList != null && excludeList.Contains(targetGO)))
            {
                continue;
            }

            // The Vector3 positions convert to Vector2, so the height difference on z does not
            // count toward distance.
            currentRange = Vector2.Distance(targetGO.transform.position, originatorPosition);

            if (currentRange < closestRangeFound && currentRange <= range)
            {
                if (!requireLOS || HasLineOfSight(originatorPosition, targetGO.transform.position, range, LOSLayerMask))
                {
                    if (!playerTagOnly || targetGO.tag == "Player")
                    {
                        closestRangeFound = currentRange;
                        closestTargetGO = targetGO;
                    }
                }
            }
        }

        if (GameController.pvpOn && targetList != GameController.allies)
        {
            targetList = GameController.allies;
            foreach (GameObject targetGO in targetList)
            {
                if (targetGO == null || targetGO == excludeTarget || (excludeList != null && excludeList.Contains(targetGO)))
                {
                    continue;
                }

                currentRange = Vector2.Distance(targetGO.transform.position, originatorPosition);
                if (currentRange < closestRangeFound && currentRange <= range)
                {
                    if (!requireLOS || HasLineOfSight(originatorPosition, targetGO.transform.position, range, LOSLayerMask))
                    {
                        if (!playerTagOnly || targetGO.tag == "Player")
                        {
                            closestRangeFound = currentRange;
                            closestTargetGO = targetGO;
                        }
                    }
                }
            }
        }

        // The winning distance goes into the TargetInfo so callers do not have to recompute it.
        return closestTargetGO == null ? null : GetTargetInfoFromObject(closestTargetGO, closestRangeFound);
    }

    /// <summary>
    /// Looks for an Entity on the object itself, then on its direct parent only; returns null for a
    /// null object or when neither has one.
    /// </summary>
    public static Entity GetEntityFromObject(GameObject givenObj)
    {
        Entity tempEntity = givenObj == null ? null : givenObj.GetComponent<Entity>();
        tempEntity = tempEntity == null && givenObj != null && givenObj.transform.parent != null ? givenObj.transform.parent.GetComponent<Entity>() : tempEntity;
        return tempEntity;
    }

    /// <summary>
    /// Requires a non-null object. The Entity is searched for on the object and then its parent,
    /// the same way as GetEntityFromObject.
    /// </summary>
    public static TargetInfo GetTargetInfoFromObject(GameObject givenObj, float givenDist = 0f)
    {
        Entity givenEntity = givenObj.GetComponent<Entity>();
        if (givenEntity == null && givenObj.transform.parent != null)
        {
            givenEntity = givenObj.transform.parent.GetComponent<Entity>();
        }

        // The hurt-box fields start as the object's own transform and position, and are replaced
        // by the entity's hurt box when an Entity with one is found.
        TargetInfo timeToReturn = new TargetInfo(givenDist, givenObj.transform.position, givenObj.transform.position, givenEntity, givenObj.transform, givenObj.transform, givenObj);
        if (givenEntity != null && givenEntity.hurtBoxTransform != null)
        {
            timeToReturn.hurtBoxTransform = givenEntity.hurtBoxTransform;
            timeToReturn.hurtBoxPosition = givenEntity.hurtBoxTransform.position;
        }

        return timeToReturn;
    }

    /// <summary>
    /// Turns toward the target and plays an animation only if the facing changed, returning true
    /// when it played. With appendFacingDirection, Walk facing Right plays WalkRight.
    /// </summary>
    public bool PlayAnimOnFaceDirChange(string animName, Vector3 targetPosition, int validAxisCount = 4, bool appendFacingDirection = true, float animStartTime = 0f)
    {
        previousFacingDirection = facingDirection;
        FaceTarget(targetPosition, validAxisCount);

        if (previousFacingDirection != facingDirection)
        {
            // The -1 passed to PlayDirectional is forwarded unchanged together with the start
            // time.
            anim.PlayDirectional(appendFacingDirection ? animName + facingDirection : animName, -1, animStartTime);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Follows a path one call at a time. It returns -1 when there is no Movement or no path can be
    /// found, 0 while moving or after advancing to the next waypoint, and 1 when the final waypoint
    /// is reached. It must be called every frame to make progress.
    /// </summary>
    public int FindAndTraversePath(Dictionary<Vector2, Node> map, Vector2 start, Vector2 end, float boundRadius = 1.0f, string animationName = "", bool appendFacingDirection = true, int validAxisCount = 2, bool startNew = false)
    {
        if (movement == null)
        {
            return -1;
        }
        // A new path is planned when asked to, when none exists, or when the index is past the
        // end. The start and end arguments are ignored while a current path is still being
        // followed.
        if (startNew || foundPath == null || pathIndex > foundPath.pathVecList.Count - 1)
        {
            foundPath = Pathfinder.GetPath(map, start, end, lineOfSightLayerMask);
            pathIndex = 0;
            if (foundPath == null)
            {
                return -1;
            }
        }

        // Animation Update
        if (animationName != string.Empty)
        {
            PlayAnimOnFaceDirChange(animationName, foundPath.pathVecList[pathIndex], validAxisCount, appendFacingDirection, 0f);
        }

        // Move and then Target next tile/building
        if (movement.MoveToTarget(foundPath.pathVecList[pathIndex], boundRadius))
        {
            // Reaching an intermediate waypoint moves to the next one; reaching the last one
            // clears the path so the following call replans from scratch.
            if (pathIndex < foundPath.pathVecList.Count - 1)
            {
                pathIndex++;
                return 0;
            }
            else
            {
                foundPath = null;
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// A layerMask of -1 is treated as ChaosCollisions.layerAll; returns true when the ray of
    /// length dist hits any collider in the mask.
    /// </summary>
    public static bool IsPathObstructed(Vector2 origin, Vector2 dir, float dist = 1f, int layerMask = -1)
    {
        if (layerMask == -1)
        {
            layerMask = ChaosCollisions.layerAll;
        }
        return Physics2D.Raycast(origin, dir, dist, layerMask).collider != null;
    }

    /// <summary>
    /// Returns Vector2.zero when no spot is free. Without randomize it returns the first entry,
    /// which is the origin itself when the origin is clear and not excluded.
    /// </summary>
    public static Vector2 GetAvailableNearbyLocation(Vector2 origin, bool excludeOrigin = false, bool randomize = true)
    {
        List<Vector2> availableLocList = GetAvailableNearbyLocations(origin, excludeOrigin);
        return availableLocList.Count == 0 ? Vector2.zero : randomize ? availableLocList[UnityEngine.Random.Range(0, availableLocList.Count)] : availableLocList[0];
    }

    /// <summary>
    /// Tests the origin, unless excluded, and then the origin shifted by each offset in
    /// Globals.Vector2DirectionalArray, keeping those whose 0.25 radius circle is clear on all
    /// collision layers. Results keep that order.
    /// </summary>
    public static List<Vector2> GetAvailableNearbyLocations(Vector2 origin, bool excludeOrigin = false)
    {
        List<Vector2> availableLocList = new List<Vector2>();

        if (!excludeOrigin && Globals.IsCircleClear(origin, 0.25F, ChaosCollisions.layerAll))
        {
            availableLocList.Add(origin);
        }

        foreach (Vector2 loc in Globals.Vector2DirectionalArray)
        {
            if (Globals.IsCircleClear(origin + loc, 0.25F, ChaosCollisions.layerAll))
            {
                availableLocList.Add(loc + origin);
            }
        }

        return availableLocList;
    }

    public void TogglePreventFallCollider(bool status)
    {
        if (!disablePreventFallCollider && preventFallCollider != null)
        {
            // Even when asked to enable it, the collider stays off if there is no Fall component
            // or if Fall reports the entity is currently over a fall; it is never changed when
            // disabled or missing.
            preventFallCollider.enabled = status && fall != null && !fall.CheckForFall();
        }
    }

    /// <summary>
    /// Coroutine that fades both outline colours in over 0.08 seconds and then sets the final
    /// colours. It stops early without a sprite, and clears the outline if the FSM is in a Dead
    /// state.
    /// </summary>
    public IEnumerator FlashInOutline(Color givenColor, Color? givenColor2 = null)
    {
        // The timer is started by setting IsRunning, and the loop ends once the stopwatch stops
        // running.
        ChaosQuickStopwatch fadeInTimer = new ChaosQuickStopwatch(0.08f);
        fadeInTimer.IsRunning = true;

        while (fadeInTimer.IsRunning)
        {
            if (spriteRenderer == null)
            {
                yield break;
            }
            if (fsm != null && fsm.currentStateName.Contains("Dead"))
            {
                spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
                spriteRenderer.material.SetColor("_OutlineColor2", Color.clear);
                yield break;
            }
            // Mathf.Lerp clamps its factor, so the +0.5 makes the alpha start at 0.5 and reach 1
            // halfway through; the second outline goes from 0.15 up to at most 0.3.
            spriteRenderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, Mathf.Lerp(0f, 1f, fadeInTimer.TimePercentage + 0.5f)));
            spriteRenderer.material.SetColor("_OutlineColor2", new Color(1, 1, 1, Mathf.Lerp(0f, 0.3f, fadeInTimer.TimePercentage + 0.5f)));
            yield return null;
        }

        // The fade produces white outlines, and only these final calls apply the requested
        // colours; the second colour is left at its faded value when givenColor2 is null.
        if (spriteRenderer != null)
        {
            spriteRenderer.material.SetColor("_OutlineColor", givenColor);
            if (givenColor2 != null)
            {
                spriteRenderer.material.SetColor("_OutlineColor2", (Color)givenColor2);
            }
        }
    }

    // Convenience state class for entities to inherit, example functionality only, inherit and
    // redefine others as needed
    public class FallState : State<Entity>
    {
        // Constructor
        public FallState(string stateName, FSM parentFSM, Entity parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {
            // These run after the field initializers, so the delay becomes 0.05 seconds rather
            // than the initializer's 0.1.
            fallDuration = 0.3F;
            fallDelayTime = 0.05f;
            lerpRotation = false;
            lerpScale = true;
            lerpPosition = true;

            alteredColliders = new List<Collider2D>();
            // Sprite renderers and their sorting layers are captured once at construction, so
            // renderers added to the entity later are not moved to SubFloor or restored.
            spriteRenderers = parent.GetComponentsInChildren<SpriteRenderer>();
            ogSortingLayers = new string[spriteRenderers.Length];
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                ogSortingLayers[i] = spriteRenderers[i].sortingLayerName;
            }
        }

        /// <summary>
        /// Seconds the shrink, drop and optional spin take after the delay.
        /// </summary>
        protected float fallDuration;
        protected int fallStopwatchID;
        /// <summary>
        /// Stopwatch for the short delay before the fall animation starts; fallStopwatchID is
        /// started only once this one finishes.
        /// </summary>
        protected int kh;
        private Vector3 fallScale = new Vector3(0.75F, 0.75F, 1.0F);
        private float fallDelayTime = 0.1F;
        private Vector3 targetRotation;
        private Vector3 originalPos;
        private Vector3 targetPos;
        public bool finishedFalling;
        protected float lerpPercentage;
        protected bool lerpRotation;
        protected bool lerpScale;
        protected bool lerpPosition;
        private bool finishedDelay;

        /// <summary>
        /// Fraction of the fall after which sprites move to the SubFloor sorting layer; OnEnter
        /// recomputes it from the neighbouring pit tiles.
        /// </summary>
        private float sortingLayerChangePercentage = 0.5f;

        private string[] ogSortingLayers;
        private SpriteRenderer[] spriteRenderers;
        private bool sortingLayerChanged;
        /// <summary>
        /// Only colliders that were enabled on entry are recorded here, so OnExit re-enables
        /// exactly those and leaves colliders that were already off alone.
        /// </summary>
        private List<Collider2D> alteredColliders;

        // Utility functions
        public override void OnEnter()
        {
            // Entry order: play the sound, reset flags, start the delay timer, remember the sprite
            // offset, stop movement, disable colliders, pick the sorting threshold, then turn off
            // the prevent-fall collider.
            SoundManager.PlayAudioWithDistance("Fall", parent.transform.position);

            sortingLayerChanged = false;
            finishedFalling = false;
            finishedDelay = false;
            kh = ChaosStopwatch.Begin(fallDelayTime);
            // A full 360-degree turn on z, used only when lerpRotation is set, which it is not by
            // default.
            targetRotation = parent.originalRotation + new Vector3(0, 0, 360);

            // The sprite's local offset is stored because OnExit puts the sprite back there; the
            // sprite is lowered by 3 units during the fall.
            originalPos = parent.spriteRenderer == null ? parent.transform.position : parent.spriteRenderer.transform.localPosition;
            targetPos = originalPos + Vector3.down * 3f;
            if (parent.movement != null)
            {
                parent.movement.EndMovement();
            }

            alteredColliders.Clear();
            foreach (Collider2D col in parent.gameObject.GetComponentsInChildren<Collider2D>())
            {
                if (col.enabled)
                {
                    col.enabled = false;
                    alteredColliders.Add(col);
                }
            }

            // Determine Sorting Layer change percentage
            int pitCountAbove = 0;
            // Counts up to three consecutive pit tiles directly above and below the current tile,
            // stopping at the first tile that is off the grid or not a pit.
            int pitCountBelow = 0;
            if (Entity.worldTileGrid != null)
            {
                for (int i = 1; i < 4; i++)
                {
                    if (!Entity.worldTileGrid.IsValidTile(parent.lastTileRow - i, parent.lastTileCol) ||
                         Entity.worldTileGrid[parent.lastTileRow - i, parent.lastTileCol].terrain != Tile.TerrainType.Pit)
                    {
                        break;
                    }

                    pitCountAbove++;
                }

                for (int i = 1; i < 4; i++)
                {
                    if (!Entity.worldTileGrid.IsValidTile(parent.lastTileRow + i, parent.lastTileCol) ||
                         Entity.worldTileGrid[parent.lastTileRow + i, parent.lastTileCol].terrain != Tile.TerrainType.Pit)
                    {
                        break;
                    }

                    pitCountBelow++;
                }
            }

            // With no pit above and at most one pit below, sprites switch at 40 percent. With pits
            // above but none below, they switch immediately. Any other case switches at 50
            // percent. Example: 2 pits above and 0 below gives 0.
            if (pitCountAbove == 0 &&
                pitCountBelow <= 1)
            {
                sortingLayerChangePercentage = 0.4f;
            }
            else if (pitCountBelow == 0)
            {
                sortingLayerChangePercentage = 0f;
            }
            else
            {
                sortingLayerChangePercentage = 0.5f;
            }

            parent.TogglePreventFallCollider(false);
        }

        public override void Update()
        {
            // Nothing animates until the delay stopwatch finishes; then the fall stopwatch starts
            // in the same frame.
            if (!finishedDelay)
            {
                if (ChaosStopwatch.Check(kh))
                {
                    finishedDelay = true;
                    fallStopwatchID = ChaosStopwatch.Begin(fallDuration);
                }
                else
                {
                    return;
                }
            }
            // Once the fall time is up, finishedFalling is set and the entity is shrunk to zero
            // scale; other code must watch this flag to leave the state.
            if (ChaosStopwatch.Check(fallStopwatchID))
            {
                finishedFalling = true;
                if (lerpScale)
                {
                    parent.transform.localScale = Vector3.zero;
                }
                if (lerpRotation)
                {
                    parent.transform.eulerAngles = Vector3.zero;
                }
            }
            else
            {
                lerpPercentage = ChaosStopwatch.GetTimePercentage(fallStopwatchID);
                // The layer switch happens once per fall, on the first frame the progress reaches
                // the threshold.
                if (!sortingLayerChanged && lerpPercentage >= sortingLayerChangePercentage)
                {
                    sortingLayerChanged = true;
                    for (int i = 0; i < spriteRenderers.Length; i++)
                    {
                        if (spriteRenderers[i] != null)
                        {
                            spriteRenderers[i].sortingLayerName = "SubFloor";
                        }
                    }
                }

                if (lerpScale)
                {
                    // Scale goes from the spawn scale toward 0.75 on x and y, and snaps to zero
                    // when the fall ends.
                    parent.transform.localScale = Vector3.Lerp(parent.originalScale, fallScale, lerpPercentage);
                }

                if (lerpRotation)
                {
                    parent.transform.eulerAngles = Vector3.Lerp(parent.originalRotation, targetRotation, lerpPercentage);
                }

                if (lerpPosition && parent.spriteRenderer != null)
                {
                    parent.spriteRenderer.transform.localPosition = (Vector3.Lerp(originalPos, targetPos, lerpPercentage));
                }

            }
        }

        public override void OnExit()
        {
            // Restores the spawn scale and rotation, the sprite offset, the colliders turned off
            // on entry, each renderer's original sorting layer by index, and the prevent-fall
            // collider.
            parent.transform.localScale = parent.originalScale;
            parent.transform.eulerAngles = parent.originalRotation;
            if (parent.spriteRenderer != null)
            {
                parent.spriteRenderer.transform.localPosition = originalPos;
            }

            foreach (Collider2D col in alteredColliders)
            {
                if (col != null)
                {
                    col.enabled = true;
                }
            }

            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].sortingLayerName = ogSortingLayers[i];
            }

            parent.TogglePreventFallCollider(true);
        }
    }

    // Convenience state class for entities to inherit, example functionality only, inherit and
    // redefine others as needed
    public class DeadState : State<Entity>
    {
        // Constructor
        public DeadState(string stateName, FSM parentFSM, Entity parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {
        }

        /// <summary>
        /// Becomes true once the death animation has finished; subclasses can use it to decide when
        /// to remove the entity.
        /// </summary>
        protected bool animPlayed;

        protected bool firstFrame;

        // Utility functions
        public override void OnEnter()
        {
            // The animation played is named after this state.
            parent.anim.PlayDirectional(name, -1, 0f);
            animPlayed = false;
            firstFrame = true;

            if (parent.health != null)
            {
                // Reuses the last hit's knockback so the body keeps moving from the killing blow.
                parent.ApplyKnockback(parent.health.lastAttack);
            }
        }

        public override void Update()
        {
            // The first Update after entry is skipped, so the finished check starts one frame
            // after the animation was requested.
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }

            if (!animPlayed)
            {
                // Once true it stays true, because the check only runs while it is false.
                animPlayed = parent.anim.AnimPlayed(1f);
            }
        }
    }

    // Convenience state class for entities to inherit, example functionality only, inherit and
    // redefine others as needed
    public class FrozenState : State<Entity>
    {
        // Constructor
        public FrozenState(string stateName, FSM parentFSM, Entity parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {
        }

        /// <summary>
        /// Defaults to 1 second and is replaced by the last attack's freezeDuration when there is
        /// one.
        /// </summary>
        public float freezeDuration;

        public int freezeStopwatchID;

        public FrozenOverlay currentFO;

        /// <summary>
        /// The frozen time is the base duration times this value; for example, an attack
        /// freezeDuration of 2 gives 3 seconds.
        /// </summary>
        public float durationMultiplier = 1.5f;

        public override void OnEnter()
        {
            freezeDuration = 1;

            // The hurt animation is named Hurt, with the facing direction appended when
            // multiAnimHurt is set, for example HurtLeft.
            if (parent.anim != null && !parent.health.IgnoreHurtState)
            {
                parent.anim.PlayDirectional("Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty), -1, 0f);
            }

            // A pooled overlay is attached to the entity and released in OnExit.
            currentFO = PoolManager.GetPoolItem<FrozenOverlay>();
            currentFO.Freeze(parent.transform);

            if (parent.health.lastAttack != null)
            {
                parent.ApplyKnockback(parent.health.lastAttack);
                freezeDuration = parent.health.lastAttack.freezeDuration;
            }

            freezeStopwatchID = ChaosStopwatch.Begin(freezeDuration * durationMultiplier);
            parent.TogglePreventFallCollider(false);

            // The Water status apply event and the solidify sound happen only when arriving from a
            // different state, so refreezing does not announce again; OnExit still announces the
            // removal every time.
            if (fsm.previousState != this)
            {
                parent.AnnounceStatusEffectEvent(ElementType.Water, true);
                SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position);
            }
        }

        public override void Update()
        {
            // When the freeze time runs out, the FSM goes back to its default state.
            if (ChaosStopwatch.Check(freezeStopwatchID))
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }
        }

        public override void OnExit()
        {
            if (currentFO != null)
            {
                // The flag tells the overlay whether the next state is another Frozen state.
                currentFO.LetItGo(fsm.nextStateName.Contains("Frozen"));
            }

            parent.TogglePreventFallCollider(true);
            parent.AnnounceStatusEffectEvent(ElementType.Water, false);
        }
    }

    // Convenience state class for entities to inherit, example functionality only, inherit and
    // redefine others as needed
    public class HurtState : State<Entity>
    {
        // Constructor
        public HurtState(string stateName, FSM parentFSM, Entity parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {
            // Starts from the parent's current hit-stun modifier, which OnEnter uses to carry
            // remaining stun across back-to-back hits.
            prevHitStunDuration = parent.hitStunDurationModifier;
            // Applied on entry through AnimSpeedHandler and removed on exit unless the next state
            // is this same state.
            animSpeedMod = new NumVarStatMod("HurtState", 1f, 0, VarStatModType.Override);
        }

        public bool playHurtAnim = true;
        /// <summary>
        /// Hit-stun modifier in force at the last entry; on re-entry it is reduced by the animation
        /// time already played.
        /// </summary>
        public float prevHitStunDuration;
        public bool exitHurtState;
        public bool firstFrame;

        protected StunEffect stunEffect;
        public bool useStunRecoveryFX;

        /// <summary>
        /// True while a stun effect is attached, which happens only for long enough hurt
        /// animations.
        /// </summary>
        public bool IsStunned
        {
            get
            {
                return stunEffect != null;
            }
        }

        public NumVarStatMod animSpeedMod;

        /// <summary>
        /// The clip length is looked up once, while animLength is still 0, and then reused for
        /// every later entry.
        /// </summary>
        private AnimationClip hurtAnimClip;

        private string hurtAnimStr;

        private float hurtAnimDuration;

        private float animLength;

        // Utility functions
        public override void OnEnter()
        {
            if (parent.health != null)
            {
                parent.ApplyKnockback(parent.health.lastAttack);
            }

            if (playHurtAnim)
            {
                // When hit again while already hurt, the leftover stun can extend the new one.
                // Example: previous modifier 2 minus an animation time of 0.5 leaves 1.5, which
                // replaces a new modifier of 1.
                if (fsm.previousStateName == name && !parent.ignorePrevHitStunDuration)
                {
                    prevHitStunDuration -= parent.anim.GetAnimTime();
                    if (prevHitStunDuration > parent.hitStunDurationModifier)
                    {
                        parent.hitStunDurationModifier = prevHitStunDuration;
                    }
                }

                prevHitStunDuration = parent.hitStunDurationModifier;

                hurtAnimStr = "Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty);
                // When no clip is found, animLength stays 0, so the lookup is tried again on the
                // next entry and the computed duration is 0.
                if (animLength == 0 && parent.anim != null)
                {
                    // The animator is a bit slow to switch to an animation clips, summon the animation directly
                    hurtAnimClip = parent.anim.GetAnimClip(hurtAnimStr);
                    if (hurtAnimClip != null)
                    {
                        animLength = hurtAnimClip.length;
                    }
                }
                // Example: a 0.5 second clip with modifier 1.5 gives 0.75 seconds.
                hurtAnimDuration = animLength * parent.hitStunDurationModifier;

                // A repeat hit resizes the existing stun effect. Otherwise a new effect is spawned
                // only when the modifier is under 10 and the duration is at least 0.625, so 0.75
                // spawns one and 0.5 does not.
                if (fsm.previousStateName == name && stunEffect != null)
                {
                    stunEffect.Readjust(hurtAnimDuration);
                }
                else if (parent.hitStunDurationModifier < 10 && hurtAnimDuration >= 0.625f)
                {
                    stunEffect = PoolManager.GetPoolItem<StunEffect>();
                    stunEffect.duration = hurtAnimDuration;
                    stunEffect.Play(-1, parent.transform, Vector3.up * 2.5F);
                }

                if (parent.animSpeedHandler != null)
                {
                    parent.animSpeedHandler.Modify(animSpeedMod, true);
                }

                // Plays the hurt clip through the directional animator helper.
                parent.anim.PlayDirectional(hurtAnimStr);
            }

            // ignorePrevHitStunDuration is cleared on every entry, so it only applies to the
            // single hit that set it.
            parent.ignorePrevHitStunDuration = false;
            exitHurtState = false;
            firstFrame = true;
            parent.TogglePreventFallCollider(false);
        }

        public override void Update()
        {
            // The first frame is skipped so the animator has switched to the hurt clip before
            // AnimPlayed is checked.
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }

            // Enough Hit Stun time has passed, return to default
            exitHurtState = !playHurtAnim || parent.anim.AnimPlayed(parent.hitStunDurationModifier);
            // The state exits immediately when no hurt animation plays; otherwise it exits when
            // AnimPlayed reports done for the current hit-stun modifier.
            if (exitHurtState)
            {
                ExitTransition();
            }
        }

        public override void OnExit()
        {
            // Moving from Hurt into Hurt again keeps the stun effect and the speed modifier so
            // OnEnter can readjust them.
            if (parent.fsm.nextStateName != name)
            {
                if (stunEffect != null)
                {
                    // The recovery effect is shown only when enabled and the next state is neither
                    // a Dead nor a Fall state.
                    stunEffect.Stop(useStunRecoveryFX && !fsm.nextStateName.Contains("Dead") && !fsm.nextStateName.Contains("Fall"));
                    stunEffect = null;
                }

                if (parent.animSpeedHandler != null)
                {
                    parent.animSpeedHandler.Modify(animSpeedMod, false);
                }
            }

            parent.TogglePreventFallCollider(true);
        }

        /// <summary>
        /// Subclasses can override this to leave the state somewhere other than the default state.
        /// </summary>
        public virtual void ExitTransition()
        {
            fsm.ChangeState(fsm.defaultStateName);
        }
    }
}
