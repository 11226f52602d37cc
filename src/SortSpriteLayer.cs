using UnityEngine;

/// <summary>
/// Depth-sorts the sprite on this object by its height: the lower on screen, the higher the sorting
/// order, so it draws in front of what stands behind it. Runs every frame while enabled, or only
/// once when sortOnlyOnce is set (for things that never move).
/// </summary>
public class SortSpriteLayer : MonoBehaviour
{
    // Sorting order steps per world unit of height.
    public const float orderPerUnit = 100f;

    public float yValueOffset;          // added to the height before sorting (negative draws in front)
    public int yLayerOffset;            // added to the resulting order, to settle ties between overlapping sprites
    public string sortingLayer;         // when set, the renderer is moved to this sorting layer
    public bool sortOnlyOnce;

    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        Sort();
    }

    void LateUpdate()
    {
        Sort();
    }

    public void Sort()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                return;
            }
        }
        if (!string.IsNullOrEmpty(sortingLayer))
        {
            spriteRenderer.sortingLayerName = sortingLayer;
        }
        spriteRenderer.sortingOrder = GetSortingOrder(transform.position.y + yValueOffset) + yLayerOffset;
        if (sortOnlyOnce)
        {
            enabled = false;
        }
    }

    public static int GetSortingOrder(float yValue)
    {
        return -Mathf.RoundToInt(yValue * orderPerUnit);
    }
}
