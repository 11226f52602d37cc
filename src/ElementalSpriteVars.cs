/*
 * Picks a random sprite for an element from its serialized array. Ice uses the water sprites, and
 * Plant and Poison use the earth sprites. The neutral sprites are the fallback whenever the chosen
 * array is empty or the element has no case below.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

/// <summary>
/// Holds all sprites for each element.
/// </summary>
[System.Serializable]
public class ElementalSpriteVars
{
	public Sprite[] neutralSprites;
	public Sprite[] fireSprites;
	public Sprite[] airSprites;
	public Sprite[] earthSprites;
	public Sprite[] lightningSprites;
	public Sprite[] waterSprites;
	public Sprite[] chaosSprites;

	public Sprite GetElementalSprite(ElementType element)
	{
		switch (element)
		{
			case ElementType.Fire:
				if (fireSprites.Length > 0)
				{
					return fireSprites.GetRandomValue();
				}
				break;
			case ElementType.Air:
				if (airSprites.Length > 0)
				{
					return airSprites.GetRandomValue();
				}
				break;
			case ElementType.Earth:
				if (earthSprites.Length > 0)
				{
					return earthSprites.GetRandomValue();
				}
				break;
			case ElementType.Lightning:
				if (lightningSprites.Length > 0)
				{
					return lightningSprites.GetRandomValue();
				}
				break;
			case ElementType.Water:
				if (waterSprites.Length > 0)
				{
					return waterSprites.GetRandomValue();
				}
				break;
			case ElementType.Chaos:
				if (chaosSprites.Length > 0)
				{
					return chaosSprites.GetRandomValue();
				}
				break;
			case ElementType.Ice:
				if (waterSprites.Length > 0)
				{
					return waterSprites.GetRandomValue();
				}
				break;
			case ElementType.Plant:
				if (earthSprites.Length > 0)
				{
					return earthSprites.GetRandomValue();
				}
				break;
			case ElementType.Poison:
				if (earthSprites.Length > 0)
				{
					return earthSprites.GetRandomValue();
				}
				break;
		}

		// Reached for an element with no case above or whose array is empty. For example, Ice with
		// an empty waterSprites array lands here and returns a random neutral sprite, or null if
		// neutralSprites is empty too.
		if (neutralSprites.Length > 0)
		{
			return neutralSprites.GetRandomValue();
		}
		return null;
	}
}
