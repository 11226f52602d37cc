/*
 * Shows a random grass sprite. On the first damage reported by its Health component, it plays a
 * cut sound and particles, leaves a matching cut sprite behind under its parent, and destroys the
 * grass object.
 */
using UnityEngine;

public class TallGrass : MonoBehaviour
{
    public Sprite[] spriteVars;
    public Sprite[] cutSprites;

    private SpriteRenderer spriteRenderer;
    private Vector3 cutPosition;
    private static Vector3 cutOffset = new Vector3(0f, 0.5f, 0f);

    private int spriteIndex;

    public void Awake()
    {
        // Any damage reported by Health cuts the grass.
        GetComponent<Health>().takeDamageEnterHandlers += CutGrass;
        spriteRenderer = transform.Find("GrassSprite").GetComponent<SpriteRenderer>();
        // The same index later picks the cut sprite, so cutSprites needs at least as many entries
        // as spriteVars.
        spriteIndex = Random.Range(0, spriteVars.Length);
        spriteRenderer.sprite = spriteVars[spriteIndex];
    }

    public void CutGrass(AttackInfo givenInfo, Entity givenEnt = null)
    {
        cutPosition = transform.position + cutOffset;
        SoundManager.PlayAudioWithDistance("GrassCut", cutPosition);

        PoolManager.GetPoolItem<ParticleEffect>("TallGrassEmitter").Emit(5, cutPosition);

        spriteRenderer.sprite = cutSprites[spriteIndex];
        spriteRenderer.sortingLayerName = "FloorDoodad";
        // The sprite moves to the parent before Destroy, so the cut stump stays on the floor.
        spriteRenderer.transform.SetParent(transform.parent);

        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
