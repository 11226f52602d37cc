using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using Chaos.EnumExtensions;

/// <summary>
/// Contains static values that are needed in many different places.
/// </summary>
public static class Globals
{
    public static string WizardOfLegendTwoURL = string.Empty; 
    public const float stunThreshold = 0.625f;
    public const float fullStunThreshold = 1.25f;
    /// <summary>
    /// The red color used throughout the game.
    /// </summary>
    public static readonly Color chaosRed = new Color(0.86f, 0.06f, 0.06f);
    public static readonly Color shadowColor = new Color(0, 0, 0, 0.31372f);
    public static readonly Color32 shadowColor32 = new Color32(0, 0, 0, 80);
    public static readonly Color uiSelectedColor = new Color(1f, 1f, 1f, 0.9f);
    public static readonly Color uiNotSelectedColor = new Color(0.7215f, 0.7529f, 0.7647f, 0.6f);
    public static readonly Color evadeColor = new Color(0.8f, 0.6f, 1f);
    public static readonly Color evadeEnemyColor = new Color(1f, 0.15f, 0.15f);
    public static readonly Color transparentColor = new Color(1f, 1f, 1f, 0f);

    public static List<ChaosLang> availableLangList = new List<ChaosLang>()
    {
        ChaosLang.English,
        ChaosLang.Spanish,
        ChaosLang.Chinese,
        ChaosLang.Japanese,
        ChaosLang.Korean,
        ChaosLang.French,
        ChaosLang.German,
        ChaosLang.Russian,
        ChaosLang.Developer
    };

    public static Dictionary<ChaosLang, string> langSubStrDict = new Dictionary<ChaosLang, string>()
    {
        { ChaosLang.English, "_eng.json"},
        { ChaosLang.Japanese, "_jpn.json" },
        { ChaosLang.Chinese, "_chi.json"},
        { ChaosLang.Spanish, "_spa.json"},
        { ChaosLang.Korean, "_kor.json"},
        { ChaosLang.French, "_fra.json"},
        { ChaosLang.German, "_deu.json"},
        { ChaosLang.Russian, "_rus.json"},
        { ChaosLang.Developer, "_dev.json"},
    };

    /// <summary>
    /// Returns a random boolean.
    /// </summary>
    public static bool RandBool { get { return UnityEngine.Random.value < 0.5f; } }
    #region Layers
    /// <summary>
    /// The HurtBox layer used by destructibles.
    /// </summary>
    public static readonly string destHBStr = "DestructibleHurtBox";
    /// <summary>
    /// The HurtBox layer used by allies.
    /// </summary>
    public static readonly string allyHBStr = "AllyHurtBox";
    /// <summary>
    /// The FloorContact layer used by allies.
    /// </summary>
    public static readonly string allyFCStr = "AllyFloorContact";
    /// <summary>
    /// The HurtBox layer used by enemies.
    /// </summary>
    public static readonly string enemyHBStr = "EnemyHurtBox";
    /// <summary>
    /// The FloorContact layer used by enemies.
    /// </summary>
    public static readonly string enemyFCStr = "EnemyFloorContact";
    /// <summary>
    /// The HurtBox layer used by FFAs.
    /// </summary>
    public static readonly string ffaHBStr = "FFAHurtBox";
    /// <summary>
    /// The FloorContact layer used by FFAs.
    /// </summary>
    public static readonly string ffaFCStr = "FFAFloorContact";
    #endregion
    #region Shared WaitForSeconds
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 2.
    /// </summary>
    public static WaitForSeconds waitForTwo = new WaitForSeconds(2f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 1.
    /// </summary>
    public static WaitForSeconds waitForOne = new WaitForSeconds(1f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 0.75.
    /// </summary>
    public static WaitForSeconds waitForThreeQts = new WaitForSeconds(0.75f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 0.5.
    /// </summary>
    public static WaitForSeconds waitForHalf = new WaitForSeconds(0.5f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 0.25.
    /// </summary>
    public static WaitForSeconds waitForQuarter = new WaitForSeconds(0.25f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 0.33.
    /// </summary>
    public static WaitForSeconds waitFor0p33 = new WaitForSeconds(0.33f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 0.15.
    /// </summary>
    public static WaitForSeconds waitFor0p15 = new WaitForSeconds(0.15f);
    /// <summary>
    /// Shared WaitForSeconds for anything that waits for duration of 0.1.
    /// </summary>
    public static WaitForSeconds waitFor0p1 = new WaitForSeconds(0.1f);
    #endregion
    #region Materials
    public static Material _spriteUnlitMaterial;
    /// <summary>
    /// Getter for unlit sprite material.
    /// </summary>
    public static Material SpriteUnlitMaterial
    {
        get
        {
            // Loaded once on first use; after that, the same instance is returned until it is
            // destroyed.
            if (_spriteUnlitMaterial == null)
            {
                _spriteUnlitMaterial = ChaosBundle.Get<Material>("Assets/Materials/Basic/Sprite-Unlit.mat");
            }
            return _spriteUnlitMaterial;
        }
    }
    #endregion
    #region Starting Skills And Items
    public static List<string> startingSkillIDList = new List<string>() {Player.WindSlashBasic.staticID, Player.DashState.staticID, 
        Player.ShootFireArc.staticID, Player.ShootFireball.staticID, Player.UseFrostFan.staticID};
    public static List<string> startingOverdriveIDList = new List<string>() { Player.ShootFireball.staticID, Player.SummonIceWaveState.staticID };
    public static string startingItemID = PlayerStartItem.staticID;

    #endregion
    #region Vector3 Constants
    public static readonly Vector2 Vector2LeftHalf = new Vector2(-0.5f, 0f), Vector2RightHalf = new Vector2(0.5f, 0f),
        Vector2DownRight = new Vector2(1f, -1f), Vector2DownLeft = new Vector2(-1f, -1f), Vector2UpRight = new Vector2(1f, 1f),
        Vector2UpLeft = new Vector2(-1f, 1f);
    public static readonly Vector3 Vector3DownRight = new Vector2(1f, -1f), Vector3DownLeft = new Vector2(-1f, -1f), 
        Vector3UpRight = new Vector2(1f, 1f), Vector3UpLeft = new Vector2(-1f, 1f);
    public static readonly Vector3 Vector3NegativeX = new Vector3(-1f, 1f, 1f);
    public static readonly Vector3 Vector3NegativeY = new Vector3(1f, -1f, 1f);
    public static readonly Vector3 Vector3NegativeXY = new Vector3(-1f, -1f, 1f);
    public static readonly Vector3 Vector3AngleDown = new Vector3(0f, 0f, 180f);
    public static readonly Vector3 Vector3Angle45CCW = new Vector3(0f, 0f, 45f);
    public static readonly Vector3 Vector3Angle45CW = new Vector3(0f, 0f, -45f);
    public static readonly Vector3 Vector3Angle30CCW = new Vector3(0f, 0f, 30f);
    public static readonly Vector3 Vector3Angle30CW = new Vector3(0f, 0f, -30f);
    public static readonly Vector3 Vector3Angle90CW = new Vector3(0f, 0f, -90f);
    public static readonly Vector3 Vector3Angle90CCW = new Vector3(0f, 0f, 90f);
    public static readonly Vector3 Vector3LeftHalf = new Vector3(-0.5f, 0f, 0f);
    public static readonly Vector3 Vector3RightHalf = new Vector3(0.5f, 0f, 0f);
    public static readonly Vector3 Vector3UpHalf = new Vector3(0f, 0.5f, 0f);
    public static readonly Vector3 V3LeftQuarter = new Vector3(-0.75f, 0, 0), V3RightQuarter = new Vector3(0.75f, 0, 0);
    public static readonly Vector3 ScaleVec1p25 = new Vector3(Globals.fullStunThreshold, Globals.fullStunThreshold, 1),
        ScaleVec0p25 = new Vector3(0.25f, 0.25f, 1), ScaleVec0p5 = new Vector3(0.5f, 0.5f, 1), 
        ScaleVec0p75 = new Vector3(0.75f, 0.75f, 1), ScaleVecFlipX = new Vector3(-1, 1, 1), 
        ScaleVecFlipY = new Vector3(1, -1, 1);
    #endregion
    private static Material _spriteDiffuseMasked;
    private static Material _paletteSwapMasked;
    public static readonly string generatedPostfix = "(!)";
    public static readonly Vector2[] Vector2DirectionalArray = new Vector2[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1),
        new Vector2(0, -1), new Vector2(-.7f, -.7f), new Vector2(-.7f, .7f), new Vector2(.7f, -.7f), new Vector2(.7f, .7f)};
    private static float posVecAngle;
    private static RaycastHit2D[] castResults = new RaycastHit2D[1];
    private static Collider2D[] circleCheckCols = new Collider2D[1];
    public const int varStatDefaultPriority = 10;
    public static ParticleSystem.EmitParams defaultEmitParams;

    #region Spawning
    /// <summary>
    /// A method for creating a clone of the given prefab parented to the parentTransform, at the given position and 
    /// rotation if specified.
    /// </summary>
    public static T ChaosInst<T>(GameObject givenPrefab, Transform parentTransform = null, Vector3? givenPosition = null, Quaternion? givenQuaternion = null)
    {
        return GameObject.Instantiate(givenPrefab, givenPosition == null ? Vector3.zero : (Vector3)givenPosition,
            givenQuaternion == null ? Quaternion.identity : (Quaternion)givenQuaternion, parentTransform).GetComponent<T>();
    }
    #endregion
    #region Shooting
    /// <summary>
    /// Returns a perpendicular vecotr for the given vector by default. If given false, horizontal will be false.
    /// </summary>
    public static Vector2 GetPerpendicular(Vector2 givenVector, bool horizontal = true)
    {
        return horizontal ? new Vector2(-givenVector.y, givenVector.x) : new Vector2(givenVector.y, -givenVector.x);
    }

    /// <summary>
    /// Returns the perpendicular position vector.
    /// </summary>
    public static Vector2 GetPerpendicularPosition(int totalCount, int position, float spacing = 1f)
    {
        // A zero count returns the origin rather than an offset, so callers with nothing to place
        // get a neutral vector.
        if (totalCount == 0)
        {
            return Vector2.zero;
        }
        // Centres the row on zero: odd counts put index count/2 at 0, even counts shift by half a
        // spacing so the gap sits at 0. Example: count 4, spacing 1 gives x = -1.5, -0.5, 0.5, 1.5
        // for positions 0..3.
        return new Vector2(spacing * (-Mathf.Floor(totalCount * .5f) + position), 0f) +
            ((totalCount % 2 == 0) ? new Vector2(spacing * .5f, 0f) : Vector2.zero);
    }

    /// <summary>
    /// Gets a rotated perpendicular vector.
    /// </summary>
    public static Vector2 GetRotatedPerpendicularPosition(Vector2 givenVector, int totalCount, int position, float spacing = 1f)
    {
        // The row is built along X and then turned by the Z angle of givenVector, so the spread
        // lies across the aim direction.
        return Quaternion.Euler(GetRotationVector(givenVector)) * GetPerpendicularPosition(totalCount, position, spacing);
    }
    /// <summary>
    /// A safety method for Mathf.Lerp.
    /// </summary>
    public static float LerpWithRange(float rangeStart, float rangeEnd, float currentRangeVal = 0f, float from = 0f, float to = 1f)
    {
        // The weight is not clamped, so a value outside the range extrapolates past from and to;
        // rangeStart equal to rangeEnd divides by zero.
        float lerpWeight = (currentRangeVal - rangeStart) / (rangeEnd - rangeStart);
        return Mathf.Lerp(from, to, lerpWeight);
    }
    /// <summary>
    /// Gets a Z angle vector from the given angle. Makes Z particle direction calculations easier.
    /// </summary>
    public static Vector3 VectorFromAngle(float a)
    {
        return new Vector3(0,0, a);
    }
    /// <summary>
    /// Returns a smooth float value based on given argument.
    /// </summary>
    public static float GetSmoothLerpValue(float givenValue)
    {
        // Smoothstep curve 3t^2 - 2t^3; it maps 0 to 0, 0.5 to 0.5 and 1 to 1 and is meant for t
        // within 0..1.
        return givenValue * givenValue * (3.0f - 2.0f * givenValue);
    }
    /// <summary>
    /// Allows for negative mods.
    /// </summary>
    public static float TrueMod(float dividend, float divisor)
    {
        // Floored division keeps the result on the divisor's sign. Example: TrueMod(-1, 360) is
        // 359, where the % operator gives -1.
        return dividend - (divisor * Mathf.Floor(dividend / divisor));
    }
    /// <summary>
    /// Returns a position vector for the given total and position.
    /// </summary>
    public static Vector2 GetCirclePositionVector(int totalCount, int position)
    {
        // Zero count returns zero before the divide by totalCount.
        if (totalCount == 0) { return Vector2.zero; }
        // Angle is measured from +Y, with sin giving x and cos giving y, so position 0 is straight
        // up and positions step clockwise. Example: count 4 gives up, right, down, left.
        posVecAngle = (Mathf.PI * 2f / totalCount) * position;
        return new Vector2(Mathf.Sin(posVecAngle), Mathf.Cos(posVecAngle));
    }
    /// <summary>
    /// Returns the given vector rotated to the given position on a circle.
    /// </summary>    
    public static Vector2 GetRotatedCircleVector(int totalCount, int position, Vector2 givenVector)
    {
        // Zero count returns the vector unchanged before the divide.
        if (totalCount == 0) { return givenVector; }
        // Degrees here, since Quaternion.Euler takes degrees; the angle is positive about Z, so
        // steps go counter-clockwise, unlike GetCirclePositionVector.
        posVecAngle = (360f / totalCount) * position;
        return Quaternion.Euler(0, 0, posVecAngle) * givenVector;
    }

    /// <summary>
    /// Returns the Z rotation vector for the given direction vector.
    /// </summary>
    public static Vector3 GetRotationVector(Vector3 input)
    {
        return new Vector3(
            0f, 
            0f, 
            Vector3.Angle(Vector3.up, input) * (input.x > 0 ? -1 : 1)
        );
    }
    public static Quaternion GetRotationQuaternion(Vector2 normalizedTargetVector)
    {
        // Atan2 measures from +X; subtracting 90 makes a sprite whose forward is +Y face the
        // target. Example: (0,1) gives 0, (1,0) gives -90.
        return Quaternion.Euler(0, 0, Mathf.Atan2(normalizedTargetVector.y, normalizedTargetVector.x) * Mathf.Rad2Deg - 90);
    }
    #endregion

    #region Casting
    /// <summary>
    /// Return the angle between the origin and the target vector, with the pivot at the Origin.
    /// </summary>
    public static float Vector2AngleWithPivot(Vector2 vectorA, Vector2 pivot, Vector2 vectorB)
    {
        return Vector3AngleWithPivot(new Vector3(vectorA.x, vectorA.y, 0f), new Vector3(pivot.x, pivot.y, 0f),
            new Vector3(vectorB.x, vectorB.y, 0f));
    }

    /// <summary>
    /// Gets the nearest blocked position from the startPos towards the targetPos and a little bit earlier. Safe versio 
    /// for wall checkl
    /// </summary>
    public static Vector2 GetSafeLinecastVector(Vector2 givenStart, Vector2 givenDir, float givenRange, LayerMask givenLayer)
    {
        // First finds where a straight cast toward the full range stops, or its end point if
        // nothing blocks.
        Vector2 calcVec = GetLinecastVector(givenStart, givenStart + (givenDir * givenRange), givenLayer);
        // IsCircleClear is true when the area is open; this branch runs when the stop point overlaps
        // the layer within 0.25.
        if (!IsCircleClear(calcVec, 0.25f, givenLayer))
        {
            // Casts again to that point and backs off 0.3 along the direction so the result sits
            // off the obstacle.
            calcVec = GetLinecastVector(givenStart, calcVec, givenLayer) - (givenDir * 0.3f);
            // Within one unit of the start the move is dropped and the start is returned.
            if ((calcVec - givenStart).SqrMagnitude() <= 1)
            {
                calcVec = givenStart;
            }
        }
        return calcVec;
    }

    /// <summary>
    /// Gets a safe linecast vector that checks for circle collisions. Recommended to be used for walls.
    /// </summary>
    public static Vector2 GetFailSafeLinecastVector(Vector2 givenStart, Vector2 givenDir, float givenRange, LayerMask givenLayer)
    {
        Vector2 calcVec = GetLinecastVector(givenStart, givenStart + (givenDir * givenRange), givenLayer);
        // Unlike GetSafeLinecastVector there is no back-off: a blocked end point falls straight
        // back to the start.
        if (!IsCircleClear(calcVec, 0.3f, givenLayer))
        {
            return givenStart;
        }
        return calcVec;
    }

    /// <summary>
    /// Gets the closest point from start to end via the linecast. Returns the endPos on a non-hit.
    /// </summary>
    public static Vector2 GetLinecastVector(Vector2 startPos, Vector2 endPos, LayerMask layerMask)
    {
        // Only the first hit is kept since castResults holds one entry; it is shared static state,
        // reused by every cast here.
        if (Physics2D.LinecastNonAlloc(startPos, endPos, castResults, layerMask) == 0)
        {
            return endPos;
        }
        // Rebuilds the hit from distance along the line, which is the contact point on the
        // obstacle's surface.
        return startPos + ((endPos - startPos).normalized * castResults[0].distance);
    }

    public static Vector2 GetCirclecastVector(Vector2 startPos, float radius, Vector2 direction, float distance, LayerMask layerMask)
    {
        if (Physics2D.CircleCastNonAlloc(startPos, radius, direction, castResults, distance, layerMask) == 0)
        {
            // With no hit the full travel end is returned.
            return startPos + direction * distance;
        }
        // On a hit this is the contact point, not the circle centre at impact.
        return castResults[0].point;
    }

    /// <summary>
    /// Returns true if there isn't an object with the given layers between the two
    /// </summary>
    /// <returns><c>true</c>, if nothing lies on the line, <c>false</c> otherwise.</returns>
    public static bool IsLineClear(Vector2 startPos, Vector2 endPos, LayerMask layerMask)
    {
        return Physics2D.LinecastNonAlloc(startPos, endPos, castResults, layerMask) == 0;
    }

    /// <summary>
    /// Returns true if the area at a given location is open.
    /// </summary>
    public static bool IsCircleClear(Vector3 location, float radius, LayerMask layerMask)
    {
        // The buffer holds one collider, which is enough since only whether anything overlaps is
        // tested.
        return (Physics2D.OverlapCircleNonAlloc(location, radius, circleCheckCols, layerMask) == 0);
    }

    public static float Vector3AngleWithPivot(Vector3 vectorA, Vector3 pivot, Vector3 vectorB)
    {
        Vector3 vecA = vectorA - pivot;
        Vector3 vecB = vectorB - pivot;
        float returnAngle = Vector3.Angle(vecA, vecB);
        // Vector3.Angle is unsigned; a positive cross Z means B lies counter-clockwise of A, and
        // that side is reported as 360 minus the angle, giving a 0 to 360 range.
        if (Vector3.Cross(vecA, vecB).z > 0)
            returnAngle = 360 - returnAngle;
        return returnAngle;
    }
    #endregion

    #region Map
    /// <summary>
    /// Convertes the given Vector2 into a corresponding MapOrdinalDirections enum type. If the Vector2 is invalid, returns MapOrdinalType.None.
    /// </summary>
    public static MapOrdinalDirections Vec2ToOrdDir(Vector2 dirVec)
    {
        // Exact vector equality is used, so only these unit and diagonal vectors of length above
        // one match; normalized diagonals give None.
        if (dirVec == Vector2.up)
        {
            return MapOrdinalDirections.North;
        }
        else if (dirVec == Globals.Vector2UpRight)
        {
            return MapOrdinalDirections.NorthEast;
        }
        else if (dirVec == Vector2.right)
        {
            return MapOrdinalDirections.East;
        }
        else if (dirVec == Globals.Vector2DownRight)
        {
            return MapOrdinalDirections.SouthEast;
        }
        else if (dirVec == Vector2.down)
        {
            return MapOrdinalDirections.South;
        }
        else if (dirVec == Globals.Vector2DownLeft)
        {
            return MapOrdinalDirections.SouthWest;
        }
        else if (dirVec == Vector2.left)
        {
            return MapOrdinalDirections.West;
        }
        else if (dirVec == Globals.Vector2UpLeft)
        {
            return MapOrdinalDirections.NorthWest;
        }
        else
        {
            return MapOrdinalDirections.None;
        }
    }

    public static string DirToAnimDir(MapOrdinalDirections mapDir)
    {
        switch (mapDir)
        {
            case MapOrdinalDirections.North:
                return "Up";
            case MapOrdinalDirections.NorthEast:
                return "UpRight";
            case MapOrdinalDirections.East:
                return "Right";
            case MapOrdinalDirections.SouthEast:
                return "DownRight";
            case MapOrdinalDirections.South:
                return "Down";
            case MapOrdinalDirections.SouthWest:
                return "DownLeft";
            case MapOrdinalDirections.West:
                return "Left";
            case MapOrdinalDirections.NorthWest:
                return "UpLeft";
            default:
                return "Right";
        }
    }

    /// <summary>
    /// Returns a direction for the given angle in a -180 to 180 degree system by default, or in a 360 degree system
    /// if use360Degrees is true. Negative values are from below the X-Axis.
    /// </summary>
    public static MapOrdinalDirections GetDirFromAngle(float angle, bool use360Degrees = false)
    {
        if (!use360Degrees)
        {
            // Angles are signed so positive is to the left: positive ranges map to west-side
            // directions and negative ranges to east-side ones. Shared boundaries go to the
            // earlier branch.
            if (angle <= 0 && angle >= -22.5f || angle >= 0 && angle <= 22.5f)
            {
                return MapOrdinalDirections.North;
            }
            else if (angle >= 22.5f && angle <= 67.5f)
            {
                return MapOrdinalDirections.NorthWest;
            }
            else if (angle >= 67.5 && angle <= 112.5f)
            {
                return MapOrdinalDirections.West;
            }
            else if (angle >= 112.5f && angle <= 157.5f)
            {
                return MapOrdinalDirections.SouthWest;
            }
            else if (angle >= 157.5f && angle <= 180.0f || angle >= -180 && angle <= -157.5f)
            {
                return MapOrdinalDirections.South;
            }
            else if (angle <= -22.5f && angle >= -67.5f)
            {
                return MapOrdinalDirections.NorthEast;
            }
            else if (angle <= -67.5f && angle >= -112.5f)
            {
                return MapOrdinalDirections.East;
            }
            else if (angle <= -112.5f && angle >= -157.5f)
            {
                return MapOrdinalDirections.SouthEast;
            }
        }
        else
        {
            // In the 360 range angles run clockwise from north, so 90 is East. Shared boundaries
            // go to the earlier branch.
            if (angle >= 337.5f && angle <= 360f || angle >= 0 && angle <= 22.5f)
            {
                return MapOrdinalDirections.North;
            }
            else if (angle >= 22.5f && angle <= 67.5f)
            {
                return MapOrdinalDirections.NorthEast;
            }
            else if (angle >= 67.5 && angle <= 112.5f)
            {
                return MapOrdinalDirections.East;
            }
            else if (angle >= 112.5f && angle <= 157.5f)
            {
                return MapOrdinalDirections.SouthEast;
            }
            else if (angle >= 157.5f && angle <= 202.5f)
            {
                return MapOrdinalDirections.South;
            }
            else if (angle >= 202.5f && angle <= 247.5f)
            {
                return MapOrdinalDirections.SouthWest;
            }
            else if (angle >= 247.5f && angle <= 292.5f)
            {
                return MapOrdinalDirections.West;
            }
            else if (angle >= 292.5f && angle <= 337.5f)
            {
                return MapOrdinalDirections.NorthWest;
            }
        }
        // Angles outside both ranges, and NaN, fall through to East.
        return MapOrdinalDirections.East;
    }
    #endregion

    #region Teleport
    /// <summary>
    /// Gets the primary enum direction from a given vector. Ignores neither axis by default. Chooses ignoreX over ignoreY if both are true.
    /// </summary>
    public static FacingDirection GetPrimaryDirection(Vector3 givenVector, bool ignoreY = false, bool ignoreX = false)
    {
        if (!ignoreX)
        {
            // ignoreY takes the X axis whatever the magnitudes; ties between the axes fall through
            // to Neutral.
            if (ignoreY || (Mathf.Abs(givenVector.x) > Mathf.Abs(givenVector.y)))
            {
                return givenVector.x < 0 ? FacingDirection.Left : FacingDirection.Right;
            }
        }
        if (!ignoreY)
        {
            if (ignoreX || (Mathf.Abs(givenVector.y) > Mathf.Abs(givenVector.x)))
            {
                return givenVector.y < 0 ? FacingDirection.Down : FacingDirection.Up;
            }
        }
        // Also reached for a zero vector and when both axes are ignored.
        return FacingDirection.Neutral;
    }

    /// <summary>
    /// Gets a Vector3 from the primary direction of the given Vector.
    /// </summary>
    public static Vector3 GetPrimaryCardinalVec(Vector3 givenVector)
    {
        switch(GetPrimaryDirection(givenVector))
        {
            case FacingDirection.Up:
                return Vector3.up;
            case FacingDirection.Down:
                return Vector3.down;
            case FacingDirection.Right:
                return Vector3.right;
            case FacingDirection.Left:
                return Vector3.left;
            default:
                // Neutral, including the zero vector, gives zero.
                return Vector3.zero;
        }
    }
    #endregion

    #region Membership
    /// <summary>
    /// Finds or Creates a gameobject with the given name + parentTrans.
    /// </summary>
    public static GameObject FindOrCreateGameObject(string gameObjName, Transform parentTrans = null)
    {
        GameObject returnObj = null;
        // Without a parent no search is done, so a fresh root object is always created.
        if (parentTrans != null)
        {
            Transform findTrans = parentTrans.Find(gameObjName);
            if (findTrans != null)
            {
                returnObj = findTrans.gameObject;
            }
        }
        if (returnObj == null)
        {
            returnObj = new GameObject(gameObjName);
            returnObj.transform.SetParent(parentTrans);
        }
        return returnObj;
    }
    #endregion

    #region General UI
    /// <summary>
    /// Returns the given int as a string in this format: mm:ss.
    /// </summary>
    public static string TimeFlatToString(int timeInSeconds)
    {
        // Minutes are not wrapped at an hour. Example: 3725 gives "62:05"; negative input gives
        // negative fields.
        return string.Format("{0:00}:{1:00}", timeInSeconds / 60, timeInSeconds % 60);
    }

    /// <summary>
    /// Turns the given time in seconds (float) into a string for speed run integration.
    /// </summary>
    public static string TimeToString(float timeInSeconds)
    {
        // Hundredths are cut off, not rounded. Example: 75.678 gives "1:15.67", and 5.5 gives
        // "5.50".
        int wholeSecs = (int)timeInSeconds;
        if (wholeSecs / 60 > 0)
            return string.Format("{0}:{1:00}.{2:00}" , (wholeSecs / 60),(wholeSecs % 60), (int)((timeInSeconds - wholeSecs) * 100));
        else
            return string.Format("{0}.{1:00}", (wholeSecs % 60), (int)((timeInSeconds - wholeSecs) * 100));
    }

    public static string PercentToStr(float givenValue, string prefix = "")
    {
        // The sign is dropped by Abs, so callers say direction through the prefix. Example: -0.125
        // with "-" gives "- 12.5 %".
        return string.Format(prefix + " {0:0.##} %", Mathf.Abs(givenValue * 100f));
    }

    public static string PercentToStr(NumVarStatMod givenMod, string prefix = "")
    {
        if (givenMod == null)
        {
            return string.Empty;
        }
        else
        {
            return PercentToStr(givenMod.modValue, prefix);
        }
    }
    #endregion
    public static MapDirections OrdinalToCardinalDir(MapOrdinalDirections ordinalDirs)
    {
        // Clears each diagonal flag so only the N, E, S and W bits are left before the cast to
        // MapDirections, which relies on those bits matching between the two enums.
        ordinalDirs &= ~MapOrdinalDirections.NorthEast;
        ordinalDirs &= ~MapOrdinalDirections.SouthEast;
        ordinalDirs &= ~MapOrdinalDirections.SouthWest;
        ordinalDirs &= ~MapOrdinalDirections.NorthWest;
        return (MapDirections)ordinalDirs;
    }

    public static Color? TryParseColor(string colorString)
    {
        if (ColorUtility.TryParseHtmlString(colorString, out Color tempColor))
        {
            return tempColor;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Inverts the direction of the applied MapOrdinalDirections. NE becomes SW, W becomes E, and so on.
    /// </summary>
    public static MapOrdinalDirections InvertDirections(MapOrdinalDirections dirs)
    {
        MapOrdinalDirections invertedDir = MapOrdinalDirections.None;
        // Each set flag is inverted on its own, so combined flags keep every direction. None maps
        // to None.
        foreach (MapOrdinalDirections activeDir in EnumExtension.GetActiveFlags(dirs))
        {
            switch (activeDir)
            {
                case MapOrdinalDirections.North:
                    invertedDir |= MapOrdinalDirections.South;
                    break;
                case MapOrdinalDirections.East:
                    invertedDir |= MapOrdinalDirections.West;
                    break;
                case MapOrdinalDirections.South:
                    invertedDir |= MapOrdinalDirections.North;
                    break;
                case MapOrdinalDirections.West:
                    invertedDir |= MapOrdinalDirections.East;
                    break;
                case MapOrdinalDirections.NorthEast:
                    invertedDir |= MapOrdinalDirections.SouthWest;
                    break;
                case MapOrdinalDirections.SouthEast:
                    invertedDir |= MapOrdinalDirections.NorthWest;
                    break;
                case MapOrdinalDirections.SouthWest:
                    invertedDir |= MapOrdinalDirections.NorthEast;
                    break;
                case MapOrdinalDirections.NorthWest:
                    invertedDir |= MapOrdinalDirections.SouthEast;
                    break;
            }
        }
        return invertedDir;
    }

    public static Vector2 GetDirectionalOffset(MapOrdinalDirections dir)
    {
        // Offsets are in row terms: North is -1, taking rows as growing downward.
        int verticalOffset = 0;
        int horizontalOffset = 0;
        switch (dir)
        {
            case MapOrdinalDirections.North:
                verticalOffset = -1;
                break;
            case MapOrdinalDirections.East:
                horizontalOffset = 1;
                break;
            case MapOrdinalDirections.South:
                verticalOffset = 1;
                break;
            case MapOrdinalDirections.West:
                horizontalOffset = -1;
                break;
            case MapOrdinalDirections.NorthEast:
                verticalOffset = -1;
                horizontalOffset = 1;
                break;
            case MapOrdinalDirections.SouthEast:
                verticalOffset = 1;
                horizontalOffset = 1;
                break;
            case MapOrdinalDirections.SouthWest:
                verticalOffset = 1;
                horizontalOffset = -1;
                break;
            case MapOrdinalDirections.NorthWest:
                verticalOffset = -1;
                horizontalOffset = -1;
                break;
        }
        // The vector holds (vertical, horizontal), not (x, y), and GetDirectionalRowCol reads it
        // in that order.
        return new Vector2(verticalOffset, horizontalOffset);
    }

    public static ElementType StrToElement(string elementStr)
    {
        // Enum.Parse throws on an unknown or null name, and is case-sensitive.
        return (ElementType)Enum.Parse(typeof(ElementType), elementStr);
    }
    public static int ElementToInt(ElementType element)
    {
        // These indices must match IntToElement so the two round-trip; other elements fall back to
        // 0, which is Fire.
        switch(element)
        {
            case ElementType.Fire:
                return 0;
            case ElementType.Air:
                return 1;
            case ElementType.Earth:
                return 2;
            case ElementType.Lightning:
                return 3;
            case ElementType.Water:
                return 4;
            case ElementType.Chaos:
                return 5;
            default:
                return 0;
        }
    }
    public static ElementType IntToElement(int elementIndex)
    {
        // Out-of-range indices map to Fire, the same as index 0.
        switch(elementIndex)
        {
            case 0:
                return ElementType.Fire;
            case 1:
                return ElementType.Air;
            case 2:
                return ElementType.Earth;
            case 3:
                return ElementType.Lightning;
            case 4:
                return ElementType.Water;
            case 5:
                return ElementType.Chaos;
            default:
                return ElementType.Fire;
        }
    }

    #region Rotation


    /// <summary>
    /// Rotates the given point by the given number of degrees around the origin vector.
    /// </summary>
    public static Vector2 PointFromRotation(Vector2 origin, Vector2 pointToRotate, float degrees)
    {
        float translatedX = (pointToRotate.x - origin.x);
        float translatedY = (pointToRotate.y - origin.y);

        // Standard counter-clockwise rotation about origin. Example: (1,0) about zero by 90 gives
        // (0,1).
        float angleInRadians = degrees * (Mathf.PI / 180);
        float cosTheta = Mathf.Cos(angleInRadians);
        float sinTheta = Mathf.Sin(angleInRadians);
        Vector2 rotatedVector = new Vector2(
            origin.x + (translatedX * cosTheta - translatedY * sinTheta),
            origin.y + (translatedX * sinTheta + translatedY * cosTheta)
            );
        return rotatedVector;
    }
    #endregion

     
    #region IntVec2
    /// <summary>
    /// Applies a directional offset to a given row and column and returns the result as IntVec2.
    /// </summary>
    public static IntVec2 GetDirectionalRowCol(int row, int col, MapOrdinalDirections direction, int rowOffset = 0, int colOffset = 0)
    {
        var dirOffset = GetDirectionalOffset(direction);
        // The offsets scale the unit steps; with the default 0 the row and column come back
        // unchanged.
        return new IntVec2(row + (rowOffset * (int)dirOffset.x), col + (colOffset * (int)dirOffset.y));
    }

    #endregion

    #region ControllerUI
    /// <summary>
    /// Gets the direction that the given vector is pointing.
    /// </summary>
    public static InputDirection GetInputDirection(Vector2 givenInputVec)
    {
        // Input under half magnitude counts as no direction, as a stick dead zone.
        if (givenInputVec.magnitude < 0.5f)
        {
            return InputDirection.None;
        }
        // Ties between the axes go to the horizontal branch.
        if (Mathf.Abs(givenInputVec.y) > Mathf.Abs(givenInputVec.x))
        {
            return (givenInputVec.y > 0) ? InputDirection.Up : InputDirection.Down;
        }
        else
        {
            return (givenInputVec.x > 0) ? InputDirection.Right : InputDirection.Left;
        }
    }
    #endregion

    #region Materials
    /// <summary>
    /// Setter for Outline Color.
    /// </summary>
    public static void SetOutlineColor(SpriteRenderer givenRenderer, Color givenColor)
    {
        if (givenRenderer != null)
        {
            // Renderer.material makes a per-renderer instance of the material, so each call site
            // edits only that renderer.
            givenRenderer.material.SetColor("_OutlineColor", givenColor);
        }
    }

    /// <summary>
    /// Getter for SpriteDiffuseMasked.
    /// </summary>
    public static Material SpriteDiffuseMasked
    {
        get
        {
            if (_spriteDiffuseMasked == null)
            {
                _spriteDiffuseMasked = ChaosBundle.Get<Material>("Assets/Materials/Basic/SpriteDiffuseMasked.mat");
            }
            return _spriteDiffuseMasked;
        }
    }

    public static Material PaletteSwapMasked
    {
        get
        {
            if (_paletteSwapMasked == null)
            {
                _paletteSwapMasked = ChaosBundle.Get<Material>("Assets/Materials/PaletteSwapMasked.mat");
            }
            return _paletteSwapMasked;
        }
    }
    #endregion

    #region Scene Names
    /// <summary>
    /// Returns True if in GameScene. GameScenes are namely in real locations, as opposed to menus (or even Zero).
    /// </summary>
    public static bool InGameScene(string levelName = "")
    {
        // Empty means the current scene. Only these exact names, or any containing "Boss", count
        // as game scenes.
        if(levelName == string.Empty)
        {
            levelName = Application.loadedLevelName;
        }
        return (levelName == "Ice" || levelName == "Earth" || levelName == "Fire" ||
            levelName == "Air" || levelName == "Lightning" || levelName.Contains("Boss"));
    }

    /// <summary>
    /// Returns True if currently in the museum. False if not.
    /// </summary>
    public static bool IsMuseum { get { return Application.loadedLevelName == "Tutorial" || Application.loadedLevelName == "Epilogue"; } }
    /// <summary>
    /// Returns True if currently in the tutorial. False if not.
    /// </summary>
    public static bool IsTutorial { get { return Application.loadedLevelName == "Tutorial"; } }
    /// <summary>
    /// Returns True if the current scene name contains the string "PvP".
    /// </summary>
    public static bool IsPvPScene { get { return Application.loadedLevelName.Contains("PvP"); } }
    #endregion

    #region Item Spawning
    public static void AddItemRepeller(GameObject gameObj, float radius = 1f, string childName = null)
    {
        if (childName != null)
        {
            // A child holds the collider so it can sit on the item layer apart from the parent.
            GameObject tempObj = new GameObject();
            tempObj.name = childName;
            tempObj.transform.SetParent(gameObj.transform);
            tempObj.transform.localPosition = Vector3.zero;
            gameObj = tempObj;
        }
        // The layer is set on the child when childName is given, so the parent keeps its own
        // layer.
        gameObj.layer = LayerMask.NameToLayer("ItemFloorContact");
        CircleCollider2D newCol = gameObj.AddComponent<CircleCollider2D>();
        newCol.radius = radius;
    }

    #endregion
}
