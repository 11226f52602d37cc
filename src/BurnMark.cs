/*
 * Shows one of four burn mark sprites at a position, then fades it out and hides it. Activate
 * hides every size first, then enables and randomizes the chosen one and starts the timer. Update
 * counts the timer down, fades the alpha over the last tenth of the fade time, and calls
 * Deactivate once the timer reaches zero.
 */
using UnityEngine;

public class BurnMark : MonoBehaviour {
	public enum BurnMarkType {
		XSmall,
		Small,
		Med,
		Large
	}

	SpriteRandomizer xSmallSpriteRand, smallSpriteRand, medSpriteRand, largeSpriteRand;
	SpriteRenderer xSmallSpriteRend, smallSpriteRend, medSpriteRend, largeSpriteRend, curSpriteRend;
	SpriteRandomizer curSpriteRand;
	SpriteRenderer[] spriteRenderers;

	[HideInInspector]
	public bool visible;
	[HideInInspector]
	public float fadeTimer;
	[HideInInspector]
	public float fadeTime = 3f;

	float FadeStartTime { get { return fadeTime * 0.1f; } }
	Color32 transColor = new Color32(255, 255, 255, 0);

	void Update() {
		if (!visible) return;

		if (fadeTimer <= 0) {
			Deactivate();
		} else {
			fadeTimer -= Time.deltaTime;
			if (fadeTimer <= FadeStartTime) {
				// With fadeTime 3, fading starts at 0.3 seconds left. At 0.15 left the alpha is
				// Lerp(1, 0, 0.5), which is 0.5, and it reaches 0 at zero.
				curSpriteRend.color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, 1f - (fadeTimer / FadeStartTime)));
			}
		}
	}

	void Awake() {
		Transform largeBurnT = transform.Find("BurnMarkLargeSprite");
		largeSpriteRand = largeBurnT.GetComponent<SpriteRandomizer>();
		largeSpriteRend = largeBurnT.GetComponent<SpriteRenderer>();
		Transform medBurnT = transform.Find("BurnMarkMedSprite");
		medSpriteRand = medBurnT.GetComponent<SpriteRandomizer>();
		medSpriteRend = medBurnT.GetComponent<SpriteRenderer>();
		Transform smallBurnT = transform.Find("BurnMarkSmallSprite");
		smallSpriteRand = smallBurnT.GetComponent<SpriteRandomizer>();
		smallSpriteRend = smallBurnT.GetComponent<SpriteRenderer>();
		Transform xSmallBurnT = transform.Find("BurnMarkXSmallSprite");
		xSmallSpriteRand = xSmallBurnT.GetComponent<SpriteRandomizer>();
		xSmallSpriteRend = xSmallBurnT.GetComponent<SpriteRenderer>();
		// Deactivate loops over this array, so every size is hidden whichever one was current.
		spriteRenderers = new SpriteRenderer[] { xSmallSpriteRend, smallSpriteRend, medSpriteRend, largeSpriteRend };
	}

	public void Activate(Vector3 newPos, BurnMarkType burnMarkType = BurnMarkType.Small, float fadeTime = 3f) {
		// Clearing all four renderers first means a reused mark never shows its previous size next
		// to the new one.
		Deactivate();
		visible = true;
		this.fadeTime = fadeTime;
		switch (burnMarkType) {
		case BurnMarkType.XSmall:
			curSpriteRend = xSmallSpriteRend;
			curSpriteRand = xSmallSpriteRand;
			break;
		case BurnMarkType.Small:
			curSpriteRend = smallSpriteRend;
			curSpriteRand = smallSpriteRand;
			break;
		case BurnMarkType.Med:
			curSpriteRend = medSpriteRend;
			curSpriteRand = medSpriteRand;
			break;
		case BurnMarkType.Large:
			curSpriteRend = largeSpriteRend;
			curSpriteRand = largeSpriteRand;
			break;
		}
		curSpriteRand.Randomize();
		curSpriteRend.enabled = true;
		curSpriteRend.color = Color.white;
		fadeTimer = fadeTime;
		transform.position = newPos;
	}

	public void Deactivate() {
		visible = false;
		for (int i = 0; i < spriteRenderers.Length; i++) {
			spriteRenderers[i].enabled = false;
			// Setting alpha zero as well as disabling leaves each renderer transparent until
			// Activate sets it back to white.
			spriteRenderers[i].color = transColor;
		}
		fadeTimer = 0f;
	}
}
