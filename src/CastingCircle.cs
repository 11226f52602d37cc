using UnityEngine;

/// <summary>
/// The circle drawn on the floor where a spell or attack is about to land. Its size is set in world
/// units (SetUnitSize gives the radius) and can grow in with SetScale (0 to 1 of that size). It can
/// be tied to a parent object: with trackParent it follows the parent, with disableWithParent it
/// goes away when the parent is gone or inactive. With a lifeTime above 0 it resets itself once that
/// time is up.
/// </summary>
public class CastingCircle : MonoBehaviour
{
    public static Color defaultColor = new Color(1f, 1f, 1f, 1f);
    public static Color enemyColor = new Color(1f, 0.2f, 0.2f, 1f);
    public static Color enemyColorDim = new Color(1f, 0.2f, 0.2f, 0.5f);

    // Time a circle takes to fade out when reset with fadeOut.
    public const float fadeOutTime = 0.15f;

    [HideInInspector] public GameObject parentObj;
    [HideInInspector] public bool trackParent;
    [HideInInspector] public bool disableWithParent;
    [HideInInspector] public float lifeTime;

    public SpriteRenderer spriteRenderer;

    // Colour the circle takes once it has grown to its full size (the draw turning into the spin).
    [HideInInspector] public Color? autoSpinColor;

    private float unitSizeX = 1f;
    private float unitSizeY = 1f;
    private float scale = 1f;
    private Vector3 parentOffset;
    private float lifeTimer;
    private float fadeTimer = -1f;
    private Color baseColor = defaultColor;

    void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    void OnEnable()
    {
        lifeTimer = 0f;
        fadeTimer = -1f;
    }

    void Update()
    {
        if (parentObj != null && trackParent)
        {
            transform.position = parentObj.transform.position + parentOffset;
        }
        if (disableWithParent && (parentObj == null || !parentObj.activeInHierarchy))
        {
            Reset(false);
            return;
        }

        if (fadeTimer >= 0f)
        {
            fadeTimer += Time.deltaTime;
            SetAlpha(1f - Mathf.Clamp01(fadeTimer / fadeOutTime));
            if (fadeTimer >= fadeOutTime)
            {
                Reset(false);
            }
            return;
        }

        if (lifeTime > 0f)
        {
            lifeTimer += Time.deltaTime;
            if (lifeTimer >= lifeTime)
            {
                Reset(true);
            }
        }
    }

    public void SetParent(GameObject givenParent)
    {
        parentObj = givenParent;
        parentOffset = givenParent != null ? transform.position - givenParent.transform.position : Vector3.zero;
    }

    public void SetColor(Color givenColor)
    {
        baseColor = givenColor;
        SetAlpha(1f);
    }

    /// <summary>
    /// Radius of the circle in world units; the circle art is one unit across at scale 1.
    /// </summary>
    public void SetUnitSize(float radius)
    {
        SetUnitSize(radius, radius);
    }

    /// <summary>
    /// Radius along each axis; a negative one mirrors the circle on that axis.
    /// </summary>
    public void SetUnitSize(float radiusX, float radiusY)
    {
        unitSizeX = radiusX * 2f;
        unitSizeY = radiusY * 2f;
        ApplyScale();
    }

    /// <summary>
    /// Share of the full size shown, from 0 to 1.
    /// </summary>
    public void SetScale(float givenScale)
    {
        bool finishedGrowing = scale < 1f && givenScale >= 1f;
        scale = givenScale;
        ApplyScale();
        if (finishedGrowing && autoSpinColor.HasValue)
        {
            SetColor(autoSpinColor.Value);
        }
    }

    /// <summary>
    /// Takes the circle away: at once, or after a short fade with fadeOut. The parent ties are
    /// dropped so the pooled circle can be reused.
    /// </summary>
    public void Reset(bool fadeOut = false)
    {
        if (fadeOut && gameObject.activeInHierarchy && fadeTimer < 0f)
        {
            fadeTimer = 0f;
            return;
        }
        fadeTimer = -1f;
        lifeTimer = 0f;
        lifeTime = 0f;
        parentObj = null;
        trackParent = false;
        disableWithParent = false;
        autoSpinColor = null;
        scale = 1f;
        SetAlpha(1f);
        gameObject.SetActive(false);
    }

    private void ApplyScale()
    {
        float grown = Mathf.Clamp01(scale);
        transform.localScale = new Vector3(unitSizeX * grown, unitSizeY * grown, 1f);
    }

    private void SetAlpha(float alphaMult)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.color = new Color(baseColor.r, baseColor.g, baseColor.b, baseColor.a * alphaMult);
        }
    }
}
