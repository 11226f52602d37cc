/*
 * Sets arcanaImg's sprite to the arcanaBGImages entry at the given index, using the first entry by
 * default.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellBookArcana : MonoBehaviour
{
    public Sprite[] arcanaBGImages;
    public Image arcanaImg;

    public void SetBG(int spriteIndex = 0)
    {
        arcanaImg.sprite = arcanaBGImages[spriteIndex];
    }

    public void SetIcon(int spriteIndex = 0)
    {
        arcanaImg.sprite = arcanaBGImages[spriteIndex];
    }
}
