/*
 * Spawns timed batches of one enemy type inside a rectangle set relative to the object, and
 * reports when all of them are dead. Start loads the prefab and caches world corners. Update
 * starts a stopwatch when spawning turns on, and each time the stopwatch fires it spawns
 * enemiesPerCycle enemies and restarts, until maxSpawnCycles is reached. Spawned enemies go into
 * spawnedEnemies, a list each enemy also holds and that AllEnemiesCleared and ResetFactory read.
 * An optional inner rectangle is a hole that spawn points avoid.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyFactory : MonoBehaviour
{
	public string enemyPrefabKey;
	static GameObject prefab;
	private GameObject enemyPrefab;
	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/EnemyFactory.prefab"));

	public bool disableCountDeath;

	public bool spawning;
	public bool enemiesDropLoot = true;
	private int spawnStopwatchID = -1;
	public bool autoAlertEnemies;
	public bool wasActivated;
	private bool wasSpawning;

	public float spawnInterval;
	public bool randomSpawnTimer;
	public float spawnTimer;
	public int maxSpawnCycles;
	public int currentSpawnCycle;
	public int enemiesPerCycle;

	public Vector2 spawnOrigin;
	public Vector2 spawnArea;
	public Vector2 invalidSpawnOrigin;
	public Vector2 invalidSpawnArea;

	private Vector3 spawnOriginWorld;
	private Vector3 halfArea;
	private Vector3 botLeft;
	private Vector3 topRight;
	private Vector3 botRight;
	private Vector3 topLeft;
	
	private Vector3 invalidSpawnOriginWorld;
	private Vector3 invalidHalfArea;
	private Vector3 invalidBotLeft;
	private Vector3 invalidTopRight;
	private Vector3 invalidBotRight;
	private Vector3 invalidTopLeft;

	[HideInInspector]
	public Transform enemyLocations;
	public List<Enemy> spawnedEnemies;

	private void Awake()
	{
		InitEnemyContainer();
		spawnedEnemies = new List<Enemy>();

		wasActivated = spawning; // just in case it's flipped to True in the Inspector
	}

	void Start()
	{
		enemyPrefab = ChaosBundle.Get(Enemy.enemyPrefabPaths[enemyPrefabKey]);

		SetSpawnAreaExtents();
	}

	private void Update()
	{
		if(!spawning)
		{
			wasSpawning = false;
			return;
		}
		
		if (!wasSpawning)
		{
			wasSpawning = true;

			// The first wait uses spawnTimer and later ones use spawnInterval. With
			// randomSpawnTimer, the wait is drawn between 1 and that value, so a spawnTimer of 4
			// gives 1 to 4 seconds.
			spawnStopwatchID = ChaosStopwatch.Begin(randomSpawnTimer ? UnityEngine.Random.Range(1f, spawnTimer) : spawnTimer, false);
		}
		
		// A negative limit means unlimited. This check runs before the timer, so a limit of 2
		// spawns two batches and stops on the next frame, while a limit of 0 stops before any
		// batch.
		if(maxSpawnCycles >= 0 && currentSpawnCycle >= maxSpawnCycles)
		{
			spawning = false;
			return;
		}

		if (!ChaosStopwatch.Check(spawnStopwatchID)) return;
		
		wasActivated = true;

		for (int i = 0; i < enemiesPerCycle; i++)
		{
			Enemy enemy = Enemy.Spawn(enemyPrefabKey, GetRandomLocation(), enemyLocations, enemiesDropLoot, false, true, autoAlertEnemies, disableCountDeath);
			spawnedEnemies.Add(enemy);
			enemy.parentFactoryList = spawnedEnemies;
		}

		spawnStopwatchID = ChaosStopwatch.Begin(randomSpawnTimer ? UnityEngine.Random.Range(1f, spawnInterval) : spawnInterval, false);
		currentSpawnCycle++;
		
	}

	public bool AllEnemiesCleared()
    {
		// Returns false until a batch has fired and spawning has stopped. Null entries are
		// skipped, and any other enemy with health above zero or a state name lacking "Dead"
		// blocks the result.
		if(!wasActivated || spawning) return false;

		foreach (var enemy in spawnedEnemies)
        {
            if (enemy != null)
            {
				if(enemy.health.healthStat.CurrentValue > 0 || !enemy.fsm.currentStateName.Contains("Dead")) return false;
			}
        }

		return true;
	}

	private void InitEnemyContainer()
	{
		// Searches, in order, for a root child EnemyLocations, a root child Enemies, then a
		// sibling Enemies. Failing all three, it creates Enemies under the parent, or at scene
		// root if there is no parent.
		Transform _enemyLocations = transform.root.Find("EnemyLocations");
		if( _enemyLocations == null ) _enemyLocations = transform.root.Find("Enemies");
		if( _enemyLocations == null && transform.parent != null ) _enemyLocations = transform.parent.Find("Enemies");
		if( _enemyLocations == null )
		{
			_enemyLocations = new GameObject("Enemies").transform;
			_enemyLocations.SetParent(transform.parent);
		}
		this.enemyLocations = _enemyLocations;
	}

	private void SetSpawnAreaExtents()
    {
		// The origin is local, but the area is applied in world units. For example, an unrotated,
		// unscaled object at (10, 0) with origin (0, 2) and area (6, 4) gets corners (7, 0) and
		// (13, 4).
		spawnOriginWorld = transform.TransformPoint(spawnOrigin);

		halfArea = spawnArea * 0.5f;
		botLeft = spawnOriginWorld - halfArea;
		topRight = spawnOriginWorld + halfArea;
		botRight = new Vector2(spawnOriginWorld.x + halfArea.x, spawnOriginWorld.y - halfArea.y);
		topLeft = new Vector2(spawnOriginWorld.x - halfArea.x, spawnOriginWorld.y + halfArea.y);

		invalidSpawnOriginWorld = transform.TransformPoint(invalidSpawnOrigin);

		invalidHalfArea = invalidSpawnArea * 0.5f;
		invalidBotLeft = invalidSpawnOriginWorld - invalidHalfArea;
		invalidTopRight = invalidSpawnOriginWorld + invalidHalfArea;
		invalidBotRight = new Vector2(invalidSpawnOriginWorld.x + invalidHalfArea.x, invalidSpawnOriginWorld.y - invalidHalfArea.y);
		invalidTopLeft = new Vector2(invalidSpawnOriginWorld.x - invalidHalfArea.x, invalidSpawnOriginWorld.y + invalidHalfArea.y);
	}

	private Vector3 GetRandomLocation()
	{
		if (spawnArea == Vector2.zero) return spawnOriginWorld;
			
		int width = 0;

		if(invalidSpawnArea != Vector2.zero) {
			// The integer Range excludes 5, so width is 1 to 4. Cases 1 and 2 are full-height
			// strips left and right of the hole; cases 3 and 4 are strips within its x-span above
			// and below it. With no hole, width stays 0 and the default covers the whole area.
			width = UnityEngine.Random.Range(1, 5);
		}

		switch (width)
		{
			case 1:
				return new Vector3(UnityEngine.Random.Range(botLeft.x, invalidBotLeft.x), UnityEngine.Random.Range(botLeft.y, topLeft.y));
			case 2:
				return new Vector3(UnityEngine.Random.Range(invalidBotRight.x, botRight.x), UnityEngine.Random.Range(botLeft.y, topLeft.y));
			case 3:
				return new Vector3(UnityEngine.Random.Range(invalidBotLeft.x, invalidBotRight.x), UnityEngine.Random.Range(invalidTopLeft.y, topLeft.y));
			case 4:
				return new Vector3(UnityEngine.Random.Range(invalidBotLeft.x, invalidBotRight.x), UnityEngine.Random.Range(botLeft.y, invalidBotLeft.y));
			default:
				return new Vector3(UnityEngine.Random.Range(botLeft.x, botRight.x), UnityEngine.Random.Range(botLeft.y, topLeft.y));
		}
	}

	private void OnDrawGizmosSelected()
	{
		// Recomputes the corners so the drawing follows edits. It then draws the area in green and
		// the hole as a red box with diagonals.
		SetSpawnAreaExtents();

        Gizmos.color = Color.green;
		Gizmos.DrawLine(botLeft, topLeft);
		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(topRight, botRight);
		Gizmos.DrawLine(botLeft, botRight);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(invalidBotLeft, invalidTopRight);
		Gizmos.DrawLine(invalidTopLeft, invalidBotRight);
		Gizmos.DrawLine(invalidBotLeft, invalidTopLeft);
		Gizmos.DrawLine(invalidTopLeft, invalidTopRight);
		Gizmos.DrawLine(invalidTopRight, invalidBotRight);
		Gizmos.DrawLine(invalidBotLeft, invalidBotRight);
		
		// Each hole axis is capped at the area size minus 2 and re-centred when capped, then
		// shifted so it sits at least 1 unit inside the area, using the corners computed above.
		// For example, area width 10 with hole width 9 becomes hole width 8 at the area's x. A
		// negative size zeroes the hole.
		if(invalidSpawnArea.x > spawnArea.x - 2) {
			invalidSpawnArea.x = spawnArea.x - 2;
			invalidSpawnOrigin.x = spawnOrigin.x;
		}

		if(invalidSpawnArea.y > spawnArea.y - 2) {
			invalidSpawnArea.y = spawnArea.y - 2;
			invalidSpawnOrigin.y = spawnOrigin.y;
		}

		if(invalidTopLeft.x < botLeft.x + 1) {
			invalidSpawnOrigin.x += (botLeft.x + 1) - invalidTopLeft.x;
		}
		
		if(invalidTopRight.x > topRight.x - 1) {
			invalidSpawnOrigin.x += (topRight.x - 1) - invalidTopRight.x;
		}

		if(invalidBotLeft.y < botLeft.y + 1) {
			invalidSpawnOrigin.y += (botLeft.y + 1) - invalidBotLeft.y;
		}
		
		if(invalidTopRight.y > topRight.y - 1) {
			invalidSpawnOrigin.y += (topRight.y - 1) - invalidTopRight.y;
		}

		if(invalidSpawnArea.x < 0 || invalidSpawnArea.y < 0) invalidSpawnArea = Vector2.zero;
	}

	public void ResetFactory()
    {
		spawning = false;
		wasSpawning = false;
		wasActivated = false;
		currentSpawnCycle = 0;
		spawnStopwatchID = -1;

		foreach (var enemy in spawnedEnemies)
		{
			// Skips dead or missing enemies. The others lose their loot and are queued into Dead,
			// or are destroyed with a portal effect if they have no Dead state.
			if (enemy == null || enemy.gameObject == null || enemy.fsm.currentStateName == "Dead") continue;
			
			enemy.dropLoot = false;
            enemy.dropLootChest = false;

			if (enemy.fsm.HasState("Dead"))
			{
				enemy.fsm.QueueChangeState("Dead");
			}
			else
			{
				Destroy(enemy.gameObject);
				// Destroy takes effect at the end of the frame, so the transform is still readable
				// here.
				Enemy.SpawnEnemyPortal(enemy.transform.position);
			}
		}

		spawnedEnemies.Clear();
	}
}
