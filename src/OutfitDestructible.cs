/*
 * A wooden destructible that, on Awake, either shows a sold-out sprite with its icon hidden or
 * gives the icon a random palette, and removes its whole object once the base break has run.
 */
using System;
using UnityEngine;

public class OutfitDestructible : WoodDestructible
{
    public Sprite soldOutSprite;
    public Sprite mannequinSprite;
    public bool useSoldOutSprite;

    private SpriteRenderer outfitSprite;
    private SpriteRenderer outfitIcon;

    public override void Awake()
    {
        base.Awake();

        outfitIcon = transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
        outfitSprite = transform.Find("ItemSprite").GetComponent<SpriteRenderer>();

        if (useSoldOutSprite)
        {
            outfitIcon.enabled = false;
            outfitSprite.sprite = soldOutSprite;
        }
        else
        {
            // The integer overload of Random.Range excludes its upper bound, so the palette index
            // is 0 to 20.
            outfitIcon.material.SetFloat("_PaletteIndex", UnityEngine.Random.Range(0, 21));
        }
    }

    public override void Break()
    {
        base.Break();

        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
