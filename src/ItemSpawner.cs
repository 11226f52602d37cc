/*
 * Keeps one scene-surviving pool of pickup objects per PoolType and hands them out for spawning.
 * Awake claims the singleton slot. Start instantiates every configured pool and disables its
 * items. SpawnItem takes the next pooled object in rotation, configures it by pool type and places
 * it, optionally scattering it via GetRandomSpawnLocation. The count, min-max, chance and
 * gold-value helpers are loops over SpawnItem; itemPoolDict is filled only in Start, so spawning
 * earlier finds no pools.
 */
using Chaos;
using Chaos.VectorExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
    [System.Serializable]
    public class ItemPoolEntry
    {
		public GameObject itemPrefab;
		public int itemPoolCount;
		public PoolType poolType;
		/// <summary>
		/// Next array slot GetCurrentItem hands out; it wraps to 0 at itemPoolCount, so the oldest
		/// item is reused even if it is still active.
		/// </summary>
		public int currentPoolIndex = 0;
		[HideInInspector] public PickupItem[] itemArray;
    }

	public enum PoolType
	{
		Gold,
		HealthPowerup,
		ManaPowerup,
		SkillDrop,
		SoulPowerup,
		ItemDrop,
		Platinum
	}

	private static ItemSpawner instance = null;
	public static ItemSpawner Instance
	{
		get { return instance; }
	}

	public List<ItemPoolEntry> itemPrefabs = new List<ItemPoolEntry>();
    /// <summary>
    /// Keyed by poolType and skips entries without a prefab; if two entries share a poolType, both
    /// pools are instantiated but the later entry replaces the earlier one here.
    /// </summary>
    public Dictionary<PoolType, ItemPoolEntry> itemPoolDict;

	/// <summary>
	/// Shared buffer for Physics2D.OverlapPointNonAlloc, holding at most 50 hits per point check.
	/// </summary>
	private Collider2D[] spawnLocationCheck;

	// Awake is called when the script instance is being loaded
	void Awake()
	{
		// A second spawner destroys its own object, so the first stays the single instance.
		if (instance != null && instance != this)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
        else
		{
            instance = this;
            UnityEngine.Object.DontDestroyOnLoad(gameObject);

            spawnLocationCheck = new Collider2D[50];

            itemPoolDict = new Dictionary<PoolType, ItemPoolEntry>();
        }
	}

	// Start is called before the first frame update
    void Start()
    {
		foreach (ItemPoolEntry entry in itemPrefabs)
		{
			if (entry != null && entry.itemPrefab != null)
			{
				// Each pool gets its own child holder named after its type, e.g. "GoldPool".
				GameObject parentHolder = new GameObject();
				parentHolder.transform.SetParent(transform);

				entry.itemArray = new PickupItem[entry.itemPoolCount];

				parentHolder.name = entry.poolType.ToString() + "Pool";

				for (int i = 0; i < entry.itemPoolCount; i++)
				{
					GameObject newInstance = UnityEngine.Object.Instantiate(entry.itemPrefab);
					entry.itemArray[i] = newInstance.GetComponent<PickupItem>();
					newInstance.transform.SetParent(parentHolder.transform);
				}

				itemPoolDict[entry.poolType] = entry;
			}
		}

		// Pooled items start disabled and appear only through SpawnItem's Activate call.
		Reset();
    }

	public void Reset()
	{
		foreach(ItemPoolEntry entry in itemPoolDict.Values)
		{
			foreach(PickupItem item in entry.itemArray)
			{
				item.Disable();
			}
		}
	}

	/// <summary>
	/// Round robin: with itemPoolCount 3, successive calls return slots 0, 1, 2, 0, and a type with
	/// no pool gives null.
	/// </summary>
	public PickupItem GetCurrentItem(PoolType poolType)
	{
		ItemPoolEntry itemPoolEntry = null;

		if (!itemPoolDict.ContainsKey(poolType) || itemPoolDict[poolType] == null)
		{
			return null;
        }
        itemPoolEntry = itemPoolDict[poolType];
		if (itemPoolEntry.currentPoolIndex >= itemPoolEntry.itemPoolCount)
        {
            itemPoolEntry.currentPoolIndex = 0;
        }

		int currentPoolIndex = itemPoolEntry.currentPoolIndex;
		itemPoolEntry.currentPoolIndex++;

		return itemPoolEntry.itemArray[currentPoolIndex];
	}

	public PickupItem SpawnItem(PoolType poolType, Vector2 spawnLocation, bool randomizeSpawnLocation = true, float randomRange = 1.5f, string otherValue = "", bool useMinDist = false, bool useLifeTime = false, bool randomizeMovement = true, bool disableActivationSFX = false)
	{
		PickupItem itemPickup = GetCurrentItem(poolType);
		if (itemPickup == null)
		{
			return null;
		}

		itemPickup.Reset();

		itemPickup.useLifeTime = useLifeTime;
		switch (poolType)
		{
			case (PoolType.ItemDrop):
                ((ItemDrop)itemPickup).itemID = otherValue;
                break;
            case (PoolType.SkillDrop):
                SkillDrop skillDrop = (SkillDrop)itemPickup;
                string skillId = otherValue;
				// Optional markers are stripped in order: a 3-character "New" prefix, then a
				// 9-character "Signature" or "Empowered" suffix; e.g. "NewFireballSignature" sets
				// lockedSkillSelected and isSignature and leaves skillID "Fireball".
				if (otherValue.StartsWith("New"))
				{
					skillDrop.lockedSkillSelected = true;
					skillId = skillId.Substring(3);
				}
				if (otherValue.EndsWith("Signature"))
				{
					skillDrop.isSignature = true;
                    skillId = skillId.Substring(0, skillId.Length - 9);
                }
				if (otherValue.EndsWith("Empowered"))
				{
					skillDrop.isEmpowered = true;
                    skillId = skillId.Substring(0, skillId.Length - 9);
                }
                skillDrop.skillID = skillId;
                break;
            case (PoolType.SoulPowerup):
                // Soul pickups always use a lifetime, whatever useLifeTime was passed.
                itemPickup.useLifeTime = true;
                break;
            default:
                break;
		}

		itemPickup.transform.position = spawnLocation;
        if (randomizeSpawnLocation)
		{
			Vector2 targetLocation = GetRandomSpawnLocation(spawnLocation, randomRange, useMinDist);
			targetLocation = Entity.GetAvailableNearbyLocation(targetLocation);
			// A zero vector counts as no usable spot, so the item stays at spawnLocation and is
			// marked as already settled.
			if (targetLocation != Vector2.zero)
            {
                itemPickup.targetVector = targetLocation;
                itemPickup.SetInitDistance();
                itemPickup.finishedMoving = false;
            }
			else
			{
				itemPickup.finishedMoving = true;
			}
		}
		else
		{
			itemPickup.finishedMoving = true;
		}

		itemPickup.Activate(disableActivationSFX);

        // Only items that are not gliding to a target get this small random nudge through the
        // rigidbody.
        if (randomizeMovement && itemPickup.rigidbody2D != null && itemPickup.finishedMoving)
		{
            itemPickup.rigidbody2D.MovePosition(spawnLocation.Randomize(1, 0.125f, 1));
        }

		return itemPickup;
	}

	public void SpawnItemWithCount(PoolType poolType, Vector2 spawnLocation, int count, bool randomizedSpawnLocation = true, float randomRange = 1.5f)
	{
		for (int i = 0; i < count; i++)
		{
			SpawnItem(poolType, spawnLocation, randomizedSpawnLocation, randomRange, string.Empty, false, false, true);
		}
	}

	public void SpawnItemBetweenMinMax(PoolType poolType, Vector2 spawnOrigin, int minCount = 1, int maxCount = 1)
	{
		// Unity's integer Random.Range excludes maxCount, so 1 and 3 yield 1 or 2 items; equal
		// bounds yield exactly that count.
		int itemCount = UnityEngine.Random.Range(minCount, maxCount);
		for (int i = 0; i < itemCount; i++)
		{
			SpawnItem(poolType, spawnOrigin, true, 1.5f, string.Empty, false, false, true);
		}
	}

	public void SpawnItemWithChance(PoolType poolType, Vector2 spawnOrigin, float spawnChance)
	{
		// The roll exceeds 1 − spawnChance with probability spawnChance; e.g. 0.25 spawns when the
		// roll is above 0.75, and 0 never spawns.
		if (UnityEngine.Random.Range(0f, 1f) > (1f - spawnChance))
		{
			SpawnItem(poolType, spawnOrigin, true, 1.5f, string.Empty, false, false, true);
		}
	}

	public Vector2 GetRandomSpawnLocation(Vector2 spawnOrigin, float range = 1.5f, bool useMinDist = false)
	{
		float ranX;
		float ranY;
		if (useMinDist)
        {
            // Each axis gets a random sign and a magnitude between 1 and range, e.g. range 1.5
            // gives offsets in [-1.5, -1] or [1, 1.5].
            ranX = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(-range, -1f) : UnityEngine.Random.Range(1f, range);
            ranY = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(-range, -1f) : UnityEngine.Random.Range(1f, range);
        }
        else
        {
            ranX = UnityEngine.Random.Range(-range, range);
            ranY = UnityEngine.Random.Range(-range, range);
        }
		Vector2 spawnLocation = new Vector2(spawnOrigin.x + ranX, spawnOrigin.y + ranY);
		// Cleared first because the NonAlloc call writes only the hits it finds, leaving stale
		// colliders in later slots.
		System.Array.Clear(spawnLocationCheck, 0, spawnLocationCheck.Length);
		Physics2D.OverlapPointNonAlloc(spawnLocation, spawnLocationCheck);
		foreach (Collider2D location in spawnLocationCheck)
		{
			if (location != null && location.gameObject.layer == LayerMask.NameToLayer("Wall"))
			{
				return spawnOrigin;
			}
		}
		return spawnLocation;
	}

    public void SpawnGoldValue(int value, Vector2 spawnOrigin, bool randomizeSpawnLocation = true, float spawnRange = 1.5f)
    {
        StartCoroutine(SpawnGoldVal(value, spawnOrigin, randomizeSpawnLocation, spawnRange));
    }

    /// <summary>
    /// Splits a total into random coins, downgrading when little is left: with val 7 a Gold roll
    /// becomes Silver (below 10), and with val 3 every roll becomes Bronze (below 5). Each coin's
    /// value is subtracted until val reaches 0 or below; nothing yields inside the loop, so all
    /// coins spawn in one frame.
    /// </summary>
    private IEnumerator SpawnGoldVal(int val, Vector2 origin, bool randomSpawnLoc = true, float range = 1.5f)
    {
        while (val > 0)
        {
            CoinType currentCoin;
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    currentCoin = CoinType.Bronze;
                    break;
                case 1:
                    currentCoin = CoinType.Silver;
                    if (val < 5)
                    {
                        currentCoin = CoinType.Bronze;
                    }
                    break;
                case 2:
                    currentCoin = CoinType.Gold;
                    if (val < 10)
                    {
                        currentCoin = CoinType.Silver;
                    }
                    if (val < 5)
                    {
                        currentCoin = CoinType.Bronze;
                    }
                    break;
                default:
                    currentCoin = CoinType.Bronze;
                    break;
            }
            Gold gold = GameController.itemSpawner.SpawnItem(PoolType.Gold, origin, randomSpawnLoc, range) as Gold;
            gold.SetValue(currentCoin);
            val -= gold.value;
        }
        yield break;
    }
}
