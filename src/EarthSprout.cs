/*
 * Picks a random sprite variant on wake. When broken, it bursts rock debris and swaps to the
 * matching destroyed sprite on a floor layer. It then detaches that sprite's object so it stays
 * behind as rubble, and destroys the sprout itself. spriteVars and destroySprites are paired by
 * index.
 */
using UnityEngine;

public class EarthSprout : Destructible
{
	private static GameObject _prefab;
	public Sprite[] spriteVars;
	public Sprite[] destroySprites;
	private int spriteIndex;

	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
				EarthSprout._prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/EarthSprout.prefab");
			return EarthSprout._prefab;
		}
	}

	public override void Awake()
	{
		base.Awake();
		// The same spriteIndex later selects the destroyed sprite in Break, so destroySprites
		// needs at least as many entries as spriteVars.
		spriteIndex = Random.Range(0, spriteVars.Length);
		spriteRenderer.sprite = spriteVars[spriteIndex];
	}

	public override void Break()
	{
		base.Break();
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(new int?(2), hurtBoxTransform.position, null, new Vector3?(), 0.0f, new float?());
		PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(new int?(4), hurtBoxTransform.position, RockMedDebrisEmitter.SmallCircleExplosionOverride, new Vector3?(), 0.0f, new float?());
		spriteRenderer.sprite = destroySprites[spriteIndex];
        spriteRenderer.sortingLayerName = "FloorDoodad2";
        // Moving the renderer's object to the parent keeps it alive when Destroy removes this
        // object and its children.
        spriteRenderer.transform.SetParent(transform.parent);
		if (gameObject == null)
			return;
		Object.Destroy(gameObject);
	}
}
