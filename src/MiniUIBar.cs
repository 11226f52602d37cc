/*
 * Keeps a small bar image on a target transform by copying its world position every LateUpdate,
 * and destroys itself once the target is gone unless destroyOnNullParent is off. Awake finds the
 * child "BarImage", and the setters change its color, visibility, anchored size and fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniUIBar : MonoBehaviour
{
    //  FIELDS
	//  -----------------------------------
    public Transform parentTrans;
    protected Image uiBarImage;
    public bool destroyOnNullParent = true;
    
    //  METHODS
	//  ------------------------------------

	public virtual void Awake()
    {
        uiBarImage = transform.Find("BarImage").GetComponent<Image>();
    }

    public virtual void LateUpdate()
    {
        if (parentTrans == null)
        {
            if (destroyOnNullParent)
            {
                Destroy(this.gameObject);
            }

            return;
        }

        transform.position = parentTrans.position;
    }

    /// <summary>
    /// Sizes the bar as fractions of its parent: anchors take the given range and zero offsets make
    /// the rect span them exactly, so xMin 0, xMax 0.5 fills the left half.
    /// </summary>
    public virtual void SetBarDimensions(float xMin, float xMax, float yMin, float yMax)
    {
        RectTransform curRect = ((RectTransform)uiBarImage .transform);

        curRect.anchorMin = new Vector2(xMin, yMin);
        curRect.anchorMax = new Vector2(xMax, yMax);
        
        curRect.offsetMin = Vector2.zero;
        curRect.offsetMax = Vector2.zero;
    }

    public virtual void SetBarColor(Color givenColor)
    {
        uiBarImage.color = givenColor;
    }

    public virtual void SetBarVisible(bool givenStatus)
    {
        uiBarImage.enabled = givenStatus;
    }

    /// <summary>
    /// Unity clamps fillAmount to 0..1; it shows only on a Filled image.
    /// </summary>
    public virtual void SetFillValue(float givenValue)
    {
        uiBarImage.fillAmount = givenValue;
    }
}
