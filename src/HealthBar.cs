using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small world-space bar that follows parentTrans and shows parentHealth's health share, or a
/// value set through SetFillValue when no Health is given (the ghost's soul bar). When its
/// parent goes away the bar destroys itself, or, when destroyOnNullParent is off (pooled bars),
/// it only hides its canvas so the pool can hand it out again.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public const string prefabPath = "Assets/Prefabs/UI/HealthBar.prefab";
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get(prefabPath)); }
    }

    [HideInInspector] public Transform parentTrans;
    [HideInInspector] public Health parentHealth;
    [HideInInspector] public bool destroyOnNullParent = true;
    [HideInInspector] public Canvas canvas;

    private RectTransform barTrans;
    private Image barFill;
    private bool refsFound;

    void Awake()
    {
        FindRefs();
    }

    private void FindRefs()
    {
        if (refsFound)
        {
            return;
        }
        refsFound = true;

        canvas = GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = GetComponentInChildren<Canvas>(true);
        }
        Transform bar = transform.Find("Bar");
        barTrans = bar as RectTransform;
        Transform fill = transform.Find("Bar/Fill");
        barFill = fill != null ? fill.GetComponent<Image>() : null;
    }

    void LateUpdate()
    {
        if (parentTrans == null)
        {
            parentHealth = null;
            if (destroyOnNullParent)
            {
                Destroy(gameObject);
            }
            else if (canvas != null)
            {
                canvas.enabled = false;
            }
            return;
        }

        transform.position = parentTrans.position;

        if (parentHealth != null && barFill != null)
        {
            barFill.fillAmount = Mathf.Clamp01(parentHealth.HealthPercentage);
        }
    }

    /// <summary>
    /// Places the bar inside the canvas by anchors: lMin and lMax are its left and right edges,
    /// bMin and bMax its bottom and top, each as a share (0 to 1) of the canvas.
    /// </summary>
    public void SetBarDimensions(float lMin, float lMax, float bMin, float bMax)
    {
        FindRefs();
        if (barTrans == null)
        {
            return;
        }
        barTrans.anchorMin = new Vector2(lMin, bMin);
        barTrans.anchorMax = new Vector2(lMax, bMax);
    }

    public void SetBarVisible(bool visible)
    {
        FindRefs();
        if (canvas != null)
        {
            canvas.enabled = visible;
        }
    }

    public void SetBarColor(Color givenColor)
    {
        FindRefs();
        if (barFill != null)
        {
            barFill.color = givenColor;
        }
    }

    public void SetFillValue(float givenValue)
    {
        FindRefs();
        if (barFill != null)
        {
            barFill.fillAmount = Mathf.Clamp01(givenValue);
        }
    }
}
