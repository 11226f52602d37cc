/*
 * Holds the current level's state as static fields: start, exit and portal positions, discovery
 * flags, the tile grid and its bounds, room and hallway lists, and enemy counters. The collection
 * properties create their containers on first access, so callers never receive null from them.
 * ClearRoomPositions resets the discovery flags, portal positions and compassTriggered, while
 * start and exit positions keep their values.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Level
{
	public static Transform levelContainer;

	public static Vector2 startPosition;
	public static Vector2 exitPosition;
	public static Vector2 itemStorePortalOutPosition;
	public static Vector2 itemStorePortalInPosition;
	public static Vector2 skillStorePortalOutPosition;
	public static Vector2 skillStorePortalInPosition;
	public static Vector2 miscRoomPortalOutPosition;
	public static Vector2 miscRoomPortalInPosition;

	public static bool exitFound;
	public static bool itemStoreFound;
	public static bool skillStoreFound;
	public static bool miscRoomFound;

	public static TileGrid tileGrid;
	public static Vector2 minTileGridPosition;
	public static Vector2 maxTileGridPosition;
	/// <summary>
	/// Midpoint of the occupied grid bounds in world space, from the values SetMinMaxPositions
	/// stores.
	/// </summary>
	public static Vector2 AvgTileGridPosition { get { return (minTileGridPosition + maxTileGridPosition) * 0.5f; } }

	public static string tileSetName;
	private static Dictionary<string, Room> loadedRoomDict;
	public static Dictionary<string, Room> LoadedRoomDict { get { return loadedRoomDict ?? (loadedRoomDict = new Dictionary<string, Room>()); } }

	private static List<Tuple<TileGridSection, Room>> gridRoomTupleList;
	public static List<Tuple<TileGridSection, Room>> GridRoomTupleList { get { return gridRoomTupleList ?? (gridRoomTupleList = new List<Tuple<TileGridSection, Room>>()); } }
	private static List<Tuple<TileGridSection, Room>> gridHallTupleList;
	public static List<Tuple<TileGridSection, Room>> GridHallTupleList { get { return gridHallTupleList ?? (gridHallTupleList = new List<Tuple<TileGridSection, Room>>()); } }

	private static List<Room> currentRoomList;
	public static List<Room> CurrentRoomList { get { return currentRoomList ?? (currentRoomList = new List<Room>()); } }
	private static List<Room> currentHallList;
	public static List<Room> CurrentHallList { get { return currentHallList ?? (currentHallList = new List<Room>()); } }

	public static bool removeAllPits = false, resetUsedRooms = true, doubleEnemies = false;
	public static int totalEnemyCount, enemiesDefeatedCount;
	/// <summary>
	/// Boss rush mode or a level with no enemies counts as fully cleared, which also avoids
	/// dividing by zero; 3 of 12 defeated gives 0.25.
	/// </summary>
	public static float EnemyDefeatedPercentage { get { return (isBossRushMode || totalEnemyCount <= 0 ? 1 : Mathf.Clamp01(enemiesDefeatedCount / ((float)totalEnemyCount))); } }
	public static bool isBossRushMode = false;
	public static Dictionary<Compass.CompassIndicatorType, CompassIndicatorTrigger> ctDict = new Dictionary<Compass.CompassIndicatorType,CompassIndicatorTrigger>();
	public static void ClearRoomPositions()
	{
		exitFound = false;

		itemStoreFound = false;
		itemStorePortalInPosition = Vector2.zero;
		itemStorePortalOutPosition = Vector2.zero;

		skillStoreFound = false;
		skillStorePortalInPosition = Vector2.zero;
		skillStorePortalOutPosition = Vector2.zero;

		miscRoomFound = false;
		miscRoomPortalOutPosition = Vector2.zero;
		miscRoomPortalInPosition = Vector2.zero;

		compassTriggered = false;
	}

	public static bool compassTriggered = false;
	public static Compass.CompassIndicatorType miscType = Compass.CompassIndicatorType.MiscRoom;

	public static ElementType element = ElementType.Neutral, prevElement = ElementType.Neutral;
}
