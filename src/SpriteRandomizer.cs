using UnityEngine;

/// <summary>
/// Shows one sprite picked at random from sprites on this object's SpriteRenderer.
/// </summary>
public class SpriteRandomizer : MonoBehaviour
{
    public Sprite[] sprites;

    private SpriteRenderer spriteRenderer;

    public void Randomize()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (spriteRenderer == null || sprites == null || sprites.Length == 0)
        {
            return;
        }
        spriteRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
    }
}
