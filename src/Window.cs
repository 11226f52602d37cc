/*
 * A window that swaps to a broken sprite when it breaks. It uses the element-specific sprite from
 * the second variation when an ElementalSpriteSelector is present, otherwise brokenSprite. It then
 * disables its hurt box, emits glass particles and a shatter sound. If it has a child Light, it
 * brightens it and makes the light sprite fully opaque.
 */
using System;
using UnityEngine;

public class Window : Destructible
{
	public Vector3 breakEffectOffset = new Vector3(0.0f, -0.7f, 0.0f);
	public Sprite brokenSprite;
	private ElementalSpriteSelector eleSpriteSel;
	private Light light;
	private SpriteRenderer lightSprite;

	public override void Awake()
	{
		base.Awake();
		// Points spriteRenderer at the DestructibleSprite child, the renderer that Break
		// reassigns.
		spriteRenderer = this.transform.Find("DestructibleSprite").GetComponent<SpriteRenderer>();
		eleSpriteSel = this.GetComponent<ElementalSpriteSelector>();
		light = this.GetComponentInChildren<Light>();
		// lightSprite is looked up only when a Light exists, which matches the light check that
		// guards its use in Break.
		if (light != null)
			lightSprite = this.transform.Find("WindowLightSprite").GetComponentInChildren<SpriteRenderer>();
	}

	public override void Break()
	{
		base.Break();
		if (eleSpriteSel != null)
			spriteRenderer.sprite = eleSpriteSel.variations[1].GetSpriteOfElement(element);
		else
			spriteRenderer.sprite = brokenSprite;
        hurtBoxTransform.gameObject.SetActive(false);
		// Subtracting the default offset (y -0.7) places the burst 0.7 above the hurt box.
		PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(22, hurtBoxTransform.position - breakEffectOffset, ParticleEffectOverrides.LayerOverlayDoodad, new Vector3?(), 0.0f, new float?());
		SoundManager.PlayAudioWithDistance("Shatter", new Vector2?((Vector2)transform.position));
		if (!(light != null))
			return;
		light.intensity = 1.5f;
		Color color = lightSprite.color;
		color.a = 1f;
		lightSprite.color = color;
	}
}
