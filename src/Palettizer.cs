/*
 * Component that stores palette data for a sprite: the source sprite, its original colors,
 * editable entries, and hue, saturation and lightness shifts. Start and Update are empty, so the
 * component does no work at runtime.
 */
using Chaos;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Palettizer : MonoBehaviour 
{
    public Sprite originalSprite;
    public Color32[] originalPalette;
    public PaletteColor[] paletteColors;

    [HideInInspector]
    public float hueShift = 0;
    [HideInInspector]
    public float saturationShift = 0;
    [HideInInspector]
    public float lightnessShift = 0;

    private void Start () 
    {
		
	}
	
	private void Update () 
    {
	}
}

public class PaletteColor
{
    public bool selected;
    public Color32 ogColor;
    public Color32 shiftedColor;
    public int index;

    /// <summary>
    /// shiftedColor starts equal to ogColor, so a new entry is unshifted until changed.
    /// </summary>
    public PaletteColor(Color32 newColor, int newIndex, bool newSel = false)
    {
        ogColor = newColor;
        shiftedColor = newColor;
        index = newIndex;
        selected = newSel;
    }
}
