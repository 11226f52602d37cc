/*
 * Picks a random head and body sprite and a facing for a generic NPC, once, at Start.
 */
using System;
using UnityEngine;

public class NpcRandomizer : MonoBehaviour
{
	public Sprite[] allHeadSprites;
	public Sprite[] allBodySprites;
	public SpriteRenderer headSprite;
	public SpriteRenderer bodySprite;
	public bool isFacingRight = true;

	private void Start()
	{
		if (headSprite != null && allHeadSprites != null && allHeadSprites.Length > 0)
			headSprite.sprite = allHeadSprites[UnityEngine.Random.Range(0, allHeadSprites.Length)];

		if (bodySprite != null && allBodySprites != null && allBodySprites.Length > 0)
			bodySprite.sprite = allBodySprites[UnityEngine.Random.Range(0, allBodySprites.Length)];

		transform.localScale = isFacingRight ? Vector3.one : new Vector3(-1, 1, 1);

		// Removing this component after setup means the randomisation never runs again.
		Destroy(this);
	}
}
