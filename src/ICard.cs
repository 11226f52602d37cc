/*
 * Contract for initializing a card, where all six parameters are optional and default to null, the
 * Neutral element or -1.
 */
using UnityEngine;

internal interface ICard
{
    void InitCardSettings(Entity entityScript = null, GameObject objRef = null, SpriteRenderer objSpriteRenderer = null, ElementType element = ElementType.Neutral, Vector3? objPos = null, int paletteIndexOverride = -1);
}
