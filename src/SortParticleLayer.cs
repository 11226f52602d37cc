using UnityEngine;

/// <summary>
/// Depth-sorts the particle renderer on this object by its height, the same way SortSpriteLayer
/// sorts sprites, so effects draw in front of or behind the actors around them.
/// </summary>
public class SortParticleLayer : MonoBehaviour
{
    public float yValueOffset;          // added to the height before sorting (negative draws in front)

    private ParticleSystemRenderer pSysRenderer;

    void Awake()
    {
        pSysRenderer = GetComponent<ParticleSystemRenderer>();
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
        if (pSysRenderer == null)
        {
            pSysRenderer = GetComponent<ParticleSystemRenderer>();
            if (pSysRenderer == null)
            {
                return;
            }
        }
        pSysRenderer.sortingOrder = SortSpriteLayer.GetSortingOrder(transform.position.y + yValueOffset);
    }
}
