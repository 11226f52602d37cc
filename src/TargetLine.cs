/*
 * Draws an aiming line with a moving dot from its holder, shortened where linecasts hit walls or
 * chosen targets. While visible, LateUpdate takes the aim from the player's input, or from the
 * parent's facing if that is zero. It casts a centre linecast plus, unless skipSideCheck is set,
 * two edge linecasts, then sets the line's length, width and rotation. The dot runs along the line
 * and wraps at its end. SetCollisionLayerMask changes what stops the line, and IsVisible toggles
 * drawing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetLine : MonoBehaviour {
    public bool showDotSprite = true;
    public bool setThickness = true;
    public float thickness = 0.25f;
    public float maxRange = 20f;
    public Vector2 startPositionOffset = new Vector2(0f, 0.5f);
    public float targetIndicatorSpeed = 10f;

    private Entity parentEntity;
    private Player playerScript;
    private ChaosInputDevice playerInput;

    [HideInInspector]
    public SpriteRenderer sprite;
    [HideInInspector]
    public LineRenderer line;
    public bool collisionOccurred;

    [HideInInspector]
    public Transform transPosOverride; // If non-null, will override tranform.position 
    [HideInInspector]
    public bool skipSideCheck;

    [HideInInspector]
    public Vector2 transPos;
    [HideInInspector]
    public Vector2 aimVector;
    private Vector3 rotationalVector;
    private Vector2 aimVectorOffset;
    public float initialThickness;
    /// <summary>
    /// A nonzero value replaces thickness as the side-check width set in Start.
    /// </summary>
    public float initialThicknessOverride;
    public float minRange;
    public float range;
    /// <summary>
    /// Added to each hit distance before clamping, so a positive value lets the line reach slightly
    /// past an obstacle.
    /// </summary>
    public float rangeSafety;
    [HideInInspector]
    public int collisionLayerMask;
    public RaycastHit2D[] obsResults = new RaycastHit2D[20];
    private Vector2 yOnlyVec;
    /// <summary>
    /// Moves each linecast's start backwards, away from its end, by this distance.
    /// </summary>
    public float linecastOffset;

    /// <summary>
    /// Once filled, only colliders with these names can stop the line; while empty, any hit on the
    /// mask counts.
    /// </summary>
    private List<string> targetNames = new List<string>();
    internal static GameObject _prefab;
    public static GameObject Prefab {
        get {
            if (_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/UI/TargetLine.prefab");
            }
            return _prefab;
        }
    }
    private bool lineVisible = false;
    private float timeElapsed = 0f;
    private LayerMask enemyLayerMask;

    protected virtual void Awake() {
        collisionLayerMask = ChaosCollisions.layerUpperWall;
        yOnlyVec = new Vector2(0f, 1f);
        aimVector = Vector2.one;
        aimVectorOffset = Vector2.one;
        if (transform.parent != null) {
            parentEntity = transform.parent.gameObject.GetComponent<Entity>();
            playerScript = transform.parent.gameObject.GetComponent<Player>();
        }

        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        line = transform.Find("BGSprite").GetComponent<LineRenderer>();
        line.sortingLayerName = sprite.sortingLayerName;
        line.sortingOrder = -20000;
        enemyLayerMask = LayerMask.NameToLayer("Enemy");
    }

    void Start() {
        if (initialThicknessOverride != 0f) {
            initialThickness = initialThicknessOverride;
        } else {
            initialThickness = thickness;
        }
    }

    void LateUpdate() {
        if (lineVisible == true) {
            if (playerScript != null) {
                if (playerInput == null) {
                    playerInput = playerScript.inputDevice;
                }
                aimVector = playerInput.GetAimVector();
            }

            if (aimVector == Vector2.zero && parentEntity != null) {
                aimVector = Entity.GetFacingDirectionVector(parentEntity.facingDirection);
            }

            if (transPosOverride != null) {
                transPos = transPosOverride.position;
            } else {
                transPos = transform.position;
            }

            // Range starts at maxRange and each later cast can only shrink it, because
            // GetUnobstructedRange clamps to the range passed in.
            range = maxRange;
            range = GetUnobstructedRange(transPos, transPos + aimVector * range, range, collisionLayerMask);
            if (!skipSideCheck) {
                // Swapping x and y, then negating x, gives the perpendicular; e.g. aim (1,0) with
                // thickness 0.25 gives offset (0, 0.1275), then (0, −0.1275), so the side casts
                // run just outside the line's edges.
                aimVectorOffset.x = aimVector.y;
                aimVectorOffset.y = aimVector.x;
                aimVectorOffset *= initialThickness * 0.51f;
                aimVectorOffset.x *= -1f;
                range = GetUnobstructedRange(transPos + aimVectorOffset, transPos + aimVectorOffset + aimVector * range, range, collisionLayerMask);
                aimVectorOffset *= -1f;
                range = GetUnobstructedRange(transPos + aimVectorOffset, transPos + aimVectorOffset + aimVector * range, range, collisionLayerMask);
            }

            if (range < minRange) {
                range = minRange;
            }
            // The line lies along local +y, so its end point is (0, range) and the transform's
            // rotation aims it.
            yOnlyVec.y = range;
            line.SetPosition(1, yOnlyVec);

            if (setThickness == true) {
                // Width is kept at least 1/16 so a zero or negative thickness still draws a
                // visible line.
                float width = Mathf.Clamp(thickness, 1f / 16, 9999f);
                line.SetWidth(width, width);
            }

            rotationalVector = aimVector;
            if (parentEntity != null && parentEntity.isFacingRight == false) {
                rotationalVector.x *= -1f;
            }
            transform.localEulerAngles = Globals.GetRotationVector(rotationalVector);

            line.SetPosition(0, startPositionOffset);

            if (showDotSprite == true && range > 0) {
                // The dot advances targetIndicatorSpeed per second along aimVector and wraps by
                // modulo; e.g. range 5 with 6 travelled puts it back at 1.
                timeElapsed += Time.deltaTime * targetIndicatorSpeed;
                timeElapsed %= range;
                sprite.transform.position = transPos + aimVector * timeElapsed;
            } else {
                timeElapsed = 0;
            }
        }

        sprite.enabled = lineVisible && showDotSprite;
        line.enabled = lineVisible;
    }

    public void IsVisible(bool status) {
        // The dot restarts only on a hidden-to-visible change, so repeated true calls don't snap
        // it back.
        if ((lineVisible == false) && (status == true)) {
            timeElapsed = 0;
        }
        lineVisible = status;
    }

    /// <summary>
    /// Aims the line along the given vector at once, before the next LateUpdate turns it.
    /// </summary>
    public void PointTowards(Vector2 givenVector) {
        aimVector = givenVector;
        transform.localEulerAngles = Globals.GetRotationVector(givenVector);
    }
    
    /// <summary>
    /// Resets the mask to walls and obstacles, optionally adds destructibles, and adds enemies only
    /// when target names come with it. Names from an earlier call stay if none are passed.
    /// </summary>
    public void SetCollisionLayerMask(string sortingLayerName = "", bool stopOnDestructible = true, bool stopOnEnemy = true, List<string> targets = null) {
        if (sortingLayerName != string.Empty) {
            line.sortingLayerName = sortingLayerName;
        }

        collisionLayerMask = ChaosCollisions.layerUpperWallAndObst;

        if (stopOnDestructible == true) {
            collisionLayerMask |= (1 << LayerMask.NameToLayer("Destructible"));
        }
        if (stopOnEnemy == true && targets != null) {
            collisionLayerMask |= (1 << LayerMask.NameToLayer("Enemy"));
            targetNames = targets;
        }
    }

    /// <summary>
    /// Returns the distance from the offset start to the first non-pass-through hit in result
    /// order, plus rangeSafety, clamped between minRange and maxRange; with no counted hit it
    /// returns maxRange. Any counted hit sets collisionOccurred.
    /// </summary>
    private float GetUnobstructedRange(Vector2 start, Vector2 end, float maxRange, int collisionLayerMask) {
        float calcRange = maxRange;
        if (linecastOffset != 0f) {
            Vector2 startCopy = start;
            Vector2 vec = start - end;
            start = startCopy + vec.normalized * linecastOffset;
        }
        int collisionCount = Physics2D.LinecastNonAlloc(start, end, obsResults, collisionLayerMask);
        if (targetNames.Count > 0) {
            for (int i = 0; i < collisionCount; i++) {
                if (targetNames.Contains(obsResults[i].collider.name) == true) {
                    if (IsPassThrough(obsResults[i].collider)) {
                        continue;
                    }
                    calcRange = Vector2.Distance(obsResults[i].point, start);
                    collisionOccurred = true;
                    break;
                }
            }
        } else if(collisionCount > 0) {
            for (int i = 0; i < collisionCount; i++) {
                if ((obsResults[i] == null) || obsResults[i].collider == null) {
                    continue;
                }
                if (IsPassThrough(obsResults[i].collider)) {
                    continue;
                }
                collisionOccurred = true;
                calcRange = Vector2.Distance(obsResults[i].point, start);
                break;
            }
        }

        return Mathf.Clamp(calcRange + rangeSafety, minRange, maxRange);
    }

    /// <summary>
    /// A collider passes through only when a Health on it or an ancestor has passThroughAttack set;
    /// colliders without Health always block.
    /// </summary>
    private bool IsPassThrough(Collider2D other) {
        Health otherHealth = other.gameObject.GetComponentInParent<Health>();
        if (otherHealth == null) {
            return false;
        }
        if (otherHealth.passThroughAttack) {
            return true;
        }
        return false;
    }
}
