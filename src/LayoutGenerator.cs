/*
 * Builds a level layout on a shared TileGrid by stamping rooms and hallways at open connection
 * points, spread across frames as Unity coroutines. StartGenerator resets the static state and
 * starts two coroutines: LoadRoomData sorts the loaded RoomStubs into per-direction pools and
 * named special rooms, and GenerateLayout waits for that load before placing the start room (or,
 * in boss-rush mode, the exit room ringed by four stores). Outside boss rush, StartArchitect then
 * runs in phases fed by priorityRoomGenList, adding regular rooms, both stores, a misc room, the
 * exit and sometimes a party room. PlaceTileGrid copies each grid into the shared grid and records
 * the new open connections in connectionDict and priorityConnDict, which GetRandomConnection and
 * the architect consume. Dead-end rooms then cap leftover priority connections, isolated gaps
 * between floor blocks are filled, and room connections with nothing beyond them are set to None
 * before isGenerating turns false.
 */
using Chaos.EnumExtensions;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LayoutGenerator
{
	/// <summary>
	/// A grid coordinate just outside an existing grid plus the side it leaves from; the piece
	/// placed there must connect on the opposite side. MapDirections.None with IntVec2.zero is
	/// returned when no connection is found.
	/// </summary>
	public struct ConnectionInfo
	{
		public MapDirections direction;

		public IntVec2 position;

		public ConnectionInfo(MapDirections newDirection, IntVec2 newPosition)
		{
			direction = newDirection;
			position = newPosition;
		}
	}

	/// <summary>
	/// Polled by GenerateLayout and StartArchitect each frame; when set, they stop at the next
	/// check, and isGenerating is left true.
	/// </summary>
	public static bool forceQuitGenerate = false;

	public static bool isGenerating = false;

	/// <summary>
	/// Set only after LoadRoomData has sorted every stub and never cleared here, so the stubs are
	/// loaded once and reused by later generations.
	/// </summary>
	private static bool roomDataLoaded = false;

	/// <summary>
	/// Makes a second LoadRoomData that starts during a load wait for the first instead of loading
	/// again.
	/// </summary>
	private static bool roomDataLoading = false;

	private static WaitForFixedUpdate fixedWait = new WaitForFixedUpdate();

	private static TileGrid currentTileGrid;

	private static MonoBehaviour currentMonobehaviour;

	private static string sceneName;

	/// <summary>
	/// Keyed by scene name; in a listed scene, room and end-room choice keeps only stubs whose
	/// names contain "_ge_" or that scene's fragment.
	/// </summary>
	private static Dictionary<string, string> tierPrefixDict = new Dictionary<string, string>
	{
		{
			"Ice",
			"_pr_"
		},
		{
			"Earth",
			"_fr_"
		},
		{
			"Fire",
			"_bl_"
		},
		{
			"Air",
			"_sp_"
		},
		{
			"Lightning",
			"_li_"
		}
	};

	/// <summary>
	/// Per-direction pools filled by AddToRoomDict, where a stub appears under each side it can
	/// connect on. This one holds every stub type not given its own case in LoadRoomData.
	/// </summary>
	private static Dictionary<MapDirections, List<RoomStub>> mainRoomDict;

	/// <summary>
	/// Floor-plan stubs used when PlaceRoom asks for a random room or the regular pool is empty.
	/// </summary>
	private static Dictionary<MapDirections, List<RoomStub>> mainFloorPlanDict;

	private static Dictionary<MapDirections, List<RoomStub>> mainHallwayDict;

	/// <summary>
	/// End rooms, used only by AddDeadEndRooms to cap connections left open.
	/// </summary>
	private static Dictionary<MapDirections, List<RoomStub>> mainEndRoomDict;

	/// <summary>
	/// Every stub placed so far; RoomPlaced reads it to see that a priority room landed, and
	/// GetAvailableRoom excludes it so regular rooms are not repeated. It outlives a single
	/// generation and is emptied only when Level.resetUsedRooms is set.
	/// </summary>
	private static List<RoomStub> createdRoomsList = new List<RoomStub>();

	/// <summary>
	/// Stubs the architect must place before any pooled room, taken from the front one at a time.
	/// </summary>
	private static List<RoomStub> priorityRoomGenList = new List<RoomStub>();

	/// <summary>
	/// Open connections that are required or were picked to be built; every coordinate here is also
	/// added to connectionDict, and both lose it once something is placed there.
	/// </summary>
	private static Dictionary<MapDirections, List<IntVec2>> priorityConnDict = GetMapDirectionsDict<IntVec2>();

	/// <summary>
	/// Every open connection left by placed grids, by the side it leaves from.
	/// </summary>
	private static Dictionary<MapDirections, List<IntVec2>> connectionDict = GetMapDirectionsDict<IntVec2>();

	public static IntVec2 mapStart;

	/// <summary>
	/// x is the tile grid's row count and y its column count.
	/// </summary>
	public static IntVec2 mapSize;

	public static IntVec2 mapSizePadded;

	public static IntVec2 mapCenter;

	private static Transform roomContainer;

	private static Transform hallContainer;

	private static RoomStub startRoom;

	private static RoomStub exitRoom;

	private static RoomStub itemStoreRoom;

	private static RoomStub skillStoreRoom;

	private static RoomStub cursedStoreRoom;

	private static RoomStub shufflerRoom;

	private static RoomStub doctorRoom;

	private static RoomStub collectorRoom;

	private static RoomStub tailorRoom;

	private static RoomStub bankerRoom;

	private static RoomStub pinataRoom;

	private static RoomStub partyRoom;

	private static RoomStub nsHallway;

	private static RoomStub ewHallway;

	private static RoomStub selectedMiscRoom = null;

	private static List<RoomStub> mainMiscList = new List<RoomStub>();

	private static List<RoomStub> availableMiscList = new List<RoomStub>();

	/// <summary>
	/// Limits a generation to one Treasure room: set in PlaceTileGrid, checked in GetAvailableRoom,
	/// reset in SetGenerationVars.
	/// </summary>
	private static bool treasureRoomCreated = false;

	/// <summary>
	/// Chance that GetMiscRoom returns the cursed store instead of a random misc room when the
	/// cursed store is allowed.
	/// </summary>
	private static float cursedRoomChance = 0.35f;

	/// <summary>
	/// Scratch state of the latest PlaceRoom call.
	/// </summary>
	private static RoomStub selectedPlaceRoom;

	private static Room loadedPlaceRoom;

	private static MapDirections incomingPlaceRoomDir;

	/// <summary>
	/// Tile size of a layout block: connections are chosen at multiples of 4 along an edge and
	/// FillMissedConnections fills 4x4 blocks.
	/// </summary>
	public const int floorBlockSize = 4;

	/// <summary>
	/// FillMissedConnections starts its row scan this many tiles in and stops this many before the
	/// grid's end.
	/// </summary>
	public const int stagePadding = 8;

	public const int roomVertPadding = 4;

	public const int roomHoriPadding = 2;

	/// <summary>
	/// Reports true while room data is unloaded or the start room is unplaced, so an unstarted
	/// layout counts as open; it returns false only once every connection list is empty.
	/// </summary>
	public static bool ConnectionsExist
	{
		get
		{
			if (!roomDataLoaded || !RoomPlaced(startRoom))
			{
				return true;
			}
			foreach (List<IntVec2> value3 in priorityConnDict.Values)
			{
				if (value3 != null && value3.Count > 0)
				{
					return true;
				}
			}
			foreach (List<IntVec2> value4 in connectionDict.Values)
			{
				if (value4 != null && value4.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// roomsRemaining drops on every successful PlaceRoom, including stores, end rooms and floor
	/// plans, and can go below zero in later phases.
	/// </summary>
	private static bool AllRoomsCreated => roomsRemaining <= 0;

	private static bool architectActive = false;

	private const int maxRoomCount = 10;

	private static int roomsRemaining;

	private const float placeRoomChance = 0.75f;

	private const float randomRoomChance = 0.3f;

	private const float connectionSpawnChance = 1f;

	private const float connectionSpawnChanceDecrement = 0.25f;

	private const float priorityConnectionChance = 0.75f;

	/// <summary>
	/// Running chance in PlaceTileGrid of marking another side as priority: it starts at 1 and is
	/// multiplied by 0.75 after each pick, giving 1, then 0.75.
	/// </summary>
	private static float calcConnectionSpawnChance;

	/// <summary>
	/// Set after the regular-room phase; rooms placed later add no connections, while hallways
	/// still do.
	/// </summary>
	private static bool disableConnections = false;

	/// <summary>
	/// A membership check against createdRoomsList, so a stub counts as placed in this generation
	/// or any earlier one not yet reset.
	/// </summary>
	private static bool RoomPlaced(RoomStub givenRoom)
	{
		return createdRoomsList.Contains(givenRoom);
	}

	/// <summary>
	/// SetGenerationVars runs first because it reads the new tile grid; both coroutines start in
	/// the same frame, and GenerateLayout polls roomDataLoaded so it waits for the load.
	/// </summary>
	public static void StartGenerator(MonoBehaviour givenMono, TileGrid tileGrid)
	{
		isGenerating = true;
		currentMonobehaviour = givenMono;
		currentTileGrid = tileGrid;
		SetGenerationVars();
		currentMonobehaviour.StartCoroutine(LoadRoomData(currentMonobehaviour));
		currentMonobehaviour.StartCoroutine(GenerateLayout());
	}

	private static void SetGenerationVars()
	{
		mapSize = new IntVec2(currentTileGrid.RowCount, currentTileGrid.ColCount);
		// Subtracts the stage padding of 8 and adds back one block of 4, so a 100 by 80 grid gives
		// 96 by 76.
		mapSizePadded = new IntVec2(mapSize.x - 8 + 4, mapSize.y - 8 + 4);
		mapCenter = mapSize * 0.5f;
		mapStart = mapCenter;
		// Co-op layouts get 12 regular rooms, others 10; the phase-one loop runs until this count
		// is used up.
		roomsRemaining = (GameController.coopOn ? Mathf.FloorToInt(12f) : 10);
		architectActive = false;
		sceneName = Application.loadedLevelName;
		// Destroys the previous layout's containers so its room and hall objects are removed
		// before new ones are parented.
		if (roomContainer != null && roomContainer.gameObject != null)
		{
			UnityEngine.Object.Destroy(roomContainer.gameObject);
		}
		if (hallContainer != null && hallContainer.gameObject != null)
		{
			UnityEngine.Object.Destroy(hallContainer.gameObject);
		}
		roomContainer = new GameObject("RoomContainer").transform;
		roomContainer.transform.SetParent(Level.levelContainer);
		hallContainer = new GameObject("HallContainer").transform;
		hallContainer.transform.SetParent(Level.levelContainer);
		ClearLists();
		disableConnections = false;
		// The start, exit and store stubs must be placed every level, so they are taken out of the
		// placed history so RoomPlaced starts false for them; the party room and regular rooms
		// stay recorded.
		createdRoomsList.Remove(startRoom);
		createdRoomsList.Remove(exitRoom);
		createdRoomsList.Remove(skillStoreRoom);
		createdRoomsList.Remove(itemStoreRoom);
		createdRoomsList.Remove(cursedStoreRoom);
		treasureRoomCreated = false;
	}

	/// <summary>
	/// Empties the connection lists in place, so the dictionaries keep the same list objects that
	/// other code indexes.
	/// </summary>
	public static void ClearLists()
	{
		priorityRoomGenList.Clear();
		Level.CurrentRoomList.Clear();
		Level.CurrentHallList.Clear();
		Level.GridRoomTupleList.Clear();
		Level.GridHallTupleList.Clear();
		foreach (List<IntVec2> value in connectionDict.Values)
		{
			value.Clear();
		}
		foreach (List<IntVec2> value2 in priorityConnDict.Values)
		{
			value2.Clear();
		}
	}

	/// <summary>
	/// Loads all stubs through RoomStub.LoadAll and sorts each by type: single special rooms go
	/// into fields, pooled types into per-direction dictionaries, and misc rooms other than the
	/// cursed store into mainMiscList. One yield per stub spreads the sorting over frames.
	/// </summary>
	public static IEnumerator LoadRoomData(MonoBehaviour givenMono)
	{
		while (roomDataLoading)
		{
			yield return null;
		}
		if (!roomDataLoaded)
		{
			roomDataLoading = true;
			mainRoomDict = GetMapDirectionsDict<RoomStub>();
			mainHallwayDict = GetMapDirectionsDict<RoomStub>();
			mainFloorPlanDict = GetMapDirectionsDict<RoomStub>();
			mainEndRoomDict = GetMapDirectionsDict<RoomStub>();
			List<RoomStub> roomStubList = new List<RoomStub>();
			// Waits until the nested load has filled roomStubList before any sorting.
			yield return givenMono.StartCoroutine(RoomStub.LoadAll(roomStubList));
			foreach (RoomStub rs in roomStubList)
			{
				switch (rs.type)
				{
				case RoomType.Start:
					startRoom = rs;
					break;
				case RoomType.Exit:
					exitRoom = rs;
					break;
				case RoomType.ItemStore:
					itemStoreRoom = rs;
					break;
				case RoomType.SkillStore:
					skillStoreRoom = rs;
					break;
				case RoomType.Misc:
					// The cursed store is kept apart from the misc pool so GetMiscRoom can return
					// it by chance rather than by random pick.
					if (rs.name == "CursedStore")
					{
						cursedStoreRoom = rs;
						break;
					}
					mainMiscList.Add(rs);
					switch (rs.name)
					{
					case "SlotsRoom":
						shufflerRoom = rs;
						break;
					case "NurseRoom":
						doctorRoom = rs;
						break;
					case "TailorRoom":
						tailorRoom = rs;
						break;
					case "CollectorRoom":
						collectorRoom = rs;
						break;
					case "BankerRoom":
						bankerRoom = rs;
						break;
					case "PinataRoom":
						pinataRoom = rs;
						break;
					}
					break;
				case RoomType.FloorPlan:
					AddToRoomDict(rs, ref mainFloorPlanDict);
					break;
				case RoomType.Hallway:
					// The two straight hallways are kept for boss rush and still added to the
					// general hallway pool.
					switch (rs.name)
					{
					case "ge_NS_stVertHall":
						nsHallway = rs;
						break;
					case "ge_EW_stHoriHall":
						ewHallway = rs;
						break;
					}
					AddToRoomDict(rs, ref mainHallwayDict);
					break;
				case RoomType.End:
					AddToRoomDict(rs, ref mainEndRoomDict);
					break;
				case RoomType.Party:
					partyRoom = rs;
					break;
				default:
					AddToRoomDict(rs, ref mainRoomDict);
					break;
				}
				yield return null;
			}
			// Flags flip only after every stub is sorted, so GenerateLayout never starts on partly
			// filled pools.
			roomDataLoading = false;
			roomDataLoaded = true;
		}
	}

	public static IEnumerator GenerateLayout()
	{
		forceQuitGenerate = false;
		while (!roomDataLoaded)
		{
			yield return null;
		}
		// At the start of a run the placed history is cleared and the misc pool refilled, so rooms
		// can repeat again.
		if (Level.resetUsedRooms)
		{
			Level.resetUsedRooms = false;
			ClearLists();
			createdRoomsList.Clear();
			availableMiscList = new List<RoomStub>(mainMiscList);
		}
		// Converts grid (row, column) to world (column, -row), the same mapping Room.Load
		// positions use, plus a fixed offset.
		Level.startPosition = new Vector2(mapStart.y, -mapStart.x) + new Vector2(12f, -14f);
		// Boss rush puts the exit room at the centre, a straight hallway on each side, then the
		// item store west, a misc room north, the skill store east and the cursed store south.
		if (Level.isBossRushMode)
		{
			PlaceRoom(mapStart, MapDirections.None, exitRoom);
			yield return null;
			// The exit room's connections are read first, then all lists are cleared so the next
			// reads see only what the four hallways add.
			ConnectionInfo[] rushConns = new ConnectionInfo[4]
			{
				GetDirectionConnection(MapDirections.West),
				GetDirectionConnection(MapDirections.North),
				GetDirectionConnection(MapDirections.East),
				GetDirectionConnection(MapDirections.South)
			};
			foreach (List<IntVec2> value in connectionDict.Values)
			{
				value.Clear();
			}
			foreach (List<IntVec2> value2 in priorityConnDict.Values)
			{
				value2.Clear();
			}
			PlaceHallway(rushConns[0].position, rushConns[0].direction, ewHallway);
			PlaceHallway(rushConns[1].position, rushConns[1].direction, nsHallway);
			PlaceHallway(rushConns[2].position, rushConns[2].direction, ewHallway);
			PlaceHallway(rushConns[3].position, rushConns[3].direction, nsHallway);
			// Picks, per side, a connection added by the hallways, where the store for that side
			// is placed.
			rushConns[0] = GetDirectionConnection(MapDirections.West);
			rushConns[1] = GetDirectionConnection(MapDirections.North);
			rushConns[2] = GetDirectionConnection(MapDirections.East);
			rushConns[3] = GetDirectionConnection(MapDirections.South);
			Level.ClearRoomPositions();
			PlaceRoom(rushConns[0].position, rushConns[0].direction, itemStoreRoom);
			yield return null;
			// The cursed store already takes the south slot, so it is excluded from the misc pick.
			selectedMiscRoom = GetMiscRoom(true);
			availableMiscList.Remove(selectedMiscRoom);
			PlaceRoom(rushConns[1].position, rushConns[1].direction, selectedMiscRoom);
			yield return null;
			PlaceRoom(rushConns[2].position, rushConns[2].direction, skillStoreRoom);
			yield return null;
			PlaceRoom(rushConns[3].position, rushConns[3].direction, cursedStoreRoom);
			yield return null;
			Level.startPosition += Vector2.down * 3f;
			Level.tileGrid = currentTileGrid;
			isGenerating = false;
		}
		else
		{
			// Phase one: the architect adds pooled rooms from random connections until
			// roomsRemaining reaches zero.
			PlaceRoom(mapStart, MapDirections.None, startRoom);
			ConnectionInfo connInfo = GetRandomConnection();
			currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));
			while (!AllRoomsCreated || architectActive)
			{
				if (forceQuitGenerate)
				{
					yield break;
				}
				yield return null;
			}
			if (forceQuitGenerate)
			{
				yield break;
			}
			// From here rooms add no connections, so the stores, misc room and exit use
			// connections left by phase one and by hallways.
			disableConnections = true;
			Level.ClearRoomPositions();
			priorityRoomGenList.Clear();
			priorityRoomGenList.Add(itemStoreRoom);
			priorityRoomGenList.Add(skillStoreRoom);
			connInfo = GetRandomConnection();
			currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));
			// With roomsRemaining at or below zero, the architect runs only while it has priority
			// stubs, so this phase ends once both stores are placed.
			while (architectActive || (!RoomPlaced(itemStoreRoom) || !RoomPlaced(skillStoreRoom)))
			{
				if (forceQuitGenerate)
				{
					yield break;
				}
				yield return null;
			}
			selectedMiscRoom = GetMiscRoom();
			priorityRoomGenList.Clear();
			priorityRoomGenList.Add(selectedMiscRoom);
			connInfo = GetRandomConnection();
			currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));
			while ((selectedMiscRoom != null && architectActive) || !RoomPlaced(selectedMiscRoom))
			{
				if (forceQuitGenerate)
				{
					yield break;
				}
				yield return null;
			}
			priorityRoomGenList.Clear();
			priorityRoomGenList.Add(exitRoom);
			// The exit starts from the open connection furthest from the map start.
			connInfo = GetFurthestConnectionInfo(mapStart);
			currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));
			while (architectActive || !RoomPlaced(exitRoom))
			{
				if (forceQuitGenerate)
				{
					yield break;
				}
				yield return null;
			}
			// A 2% chance per level, and only if the party room is not already in the placed
			// history.
			if (!createdRoomsList.Contains(partyRoom) && UnityEngine.Random.value < 0.02f)
			{
				priorityRoomGenList.Clear();
				priorityRoomGenList.Add(partyRoom);
				connInfo = GetRandomConnection();
				currentMonobehaviour.StartCoroutine(StartArchitect(connInfo.position, connInfo.direction));
				while (architectActive || !RoomPlaced(partyRoom))
				{
					if (forceQuitGenerate)
					{
						yield break;
					}
					yield return null;
				}
			}
			// Priority connections still open get an end room. Since disableConnections is set,
			// these placements add no connections, so the dictionary is not changed while it is
			// enumerated.
			AddDeadEndRooms(priorityConnDict);
			FillMissedConnections();
			// (4, 2) equals roomVertPadding and roomHoriPadding, the shift Room.Load uses when
			// placing rooms.
			RemoveExtraConnectionsFromSectionList(Level.GridRoomTupleList, new IntVec2(4, 2));
			availableMiscList.Remove(selectedMiscRoom);
			Level.tileGrid = currentTileGrid;
			isGenerating = false;
		}
	}

	/// <summary>
	/// Each pass takes the next priority stub if none is held, tries a room at the current
	/// connection (always with a held stub, otherwise 75% of the time), tries a hallway at the same
	/// connection, then moves to a random open connection. A held stub keeps the loop running until
	/// it is placed.
	/// </summary>
	private static IEnumerator StartArchitect(IntVec2 startPosition, MapDirections startDirection)
	{
		architectActive = true;
		RoomStub architectStub = null;
		IntVec2 position = startPosition;
		MapDirections direction = startDirection;
		yield return null;
		while (!AllRoomsCreated || priorityRoomGenList.Count > 0 || architectStub != null)
		{
			if (forceQuitGenerate)
			{
				break;
			}
			if (priorityRoomGenList.Count > 0 && architectStub == null)
			{
				architectStub = priorityRoomGenList[0];
				priorityRoomGenList.RemoveAt(0);
			}
			if (UnityEngine.Random.value < 0.75f || architectStub != null)
			{
				// isRandom draws from floor plans; it is forced when Level.doubleEnemies is set
				// and otherwise has a 30% chance.
				if (PlaceRoom(position, direction, architectStub, Level.doubleEnemies || UnityEngine.Random.value < 0.3f))
				{
					architectStub = null;
					// The used coordinate is dropped from both dictionaries so it is not picked
					// again.
					priorityConnDict[direction].Remove(position);
					connectionDict[direction].Remove(position);
					yield return null;
				}
			}
			if (PlaceHallway(position, direction))
			{
				priorityConnDict[direction].Remove(position);
				connectionDict[direction].Remove(position);
				yield return null;
			}
			ConnectionInfo connInfo = GetRandomConnection();
			direction = connInfo.direction;
			position = connInfo.position;
			yield return null;
		}
		architectActive = false;
	}

	/// <summary>
	/// The piece must connect on the side opposite the connection: a connection leaving North needs
	/// a room with a South connection. The stub comes from the argument, else the regular pool,
	/// else a floor plan; a successful placement is recorded and decrements roomsRemaining.
	/// </summary>
	private static bool PlaceRoom(IntVec2 startPosition, MapDirections givenDirection, RoomStub givenRoom = null, bool isRandom = false)
	{
		incomingPlaceRoomDir = GetOppositeDirection(givenDirection);
		selectedPlaceRoom = (givenRoom ?? GetAvailableRoom(startPosition, incomingPlaceRoomDir, isRandom) ?? GetAvailableRoom(startPosition, incomingPlaceRoomDir, isRandom: true));
		if (selectedPlaceRoom == null)
		{
			Debug.Log("Error with available room list!! Catastrophic disaster!!");
			return false;
		}
		// Rooms are cached per name in Level.LoadedRoomDict, so repeated placements of one name
		// share a Room object.
		loadedPlaceRoom = GetRoomFromLevelDict(selectedPlaceRoom.name);
		if (!PlaceTileGrid(startPosition, incomingPlaceRoomDir, selectedPlaceRoom, loadedPlaceRoom.tileGrid, isRoom: true))
		{
			return false;
		}
		createdRoomsList.Add(selectedPlaceRoom);
		Level.CurrentRoomList.Add(loadedPlaceRoom);
		roomsRemaining--;
		return true;
	}

	/// <summary>
	/// Picks a random hallway from those connecting on the opposite side unless one is given.
	/// Hallways do not count against roomsRemaining and have random enemies and interactables
	/// turned off.
	/// </summary>
	private static bool PlaceHallway(IntVec2 startPosition, MapDirections givenDirection, RoomStub givenHall = null)
	{
		RoomStub roomStub = givenHall;
		if (roomStub == null)
		{
			List<RoomStub> list = mainHallwayDict[GetOppositeDirection(givenDirection)];
			roomStub = list[UnityEngine.Random.Range(0, list.Count)];
		}
		if (roomStub == null)
		{
			Debug.Log("Error with hallway dictionary!! Catastrophic disaster!!");
			return false;
		}
		Room roomFromLevelDict = GetRoomFromLevelDict(roomStub.name);
		if (!PlaceTileGrid(startPosition, GetOppositeDirection(givenDirection), roomStub, roomFromLevelDict.tileGrid, isRoom: false))
		{
			return false;
		}
		roomFromLevelDict.randomEnemies = false;
		roomFromLevelDict.randomInteractables = false;
		Level.CurrentHallList.Add(roomFromLevelDict);
		return true;
	}

	private static TileGrid placedGrid;

	private static Dictionary<IntVec2, Tile> foundConnDict = new Dictionary<IntVec2, Tile>();

	private static List<IntVec2> usedConnList = new List<IntVec2>();

	private static IntVec2 roomConnOffset;

	private static bool queueLoadRoom;

	/// <summary>
	/// Per-side flags for which sides get priority connections, indexed North, South, East, West
	/// like the three arrays below.
	/// </summary>
	private static bool[] connQueueBuilds = new bool[4];

	private static MapDirections[] connMapDirections = new MapDirections[4]
	{
		MapDirections.North,
		MapDirections.South,
		MapDirections.East,
		MapDirections.West
	};

	/// <summary>
	/// Step from an edge tile to the tile just outside it; rows grow downward, so North is row -1
	/// and East is column +1.
	/// </summary>
	private static IntVec2[] connDirOffsets = new IntVec2[4]
	{
		new IntVec2(-1, 0),
		new IntVec2(1, 0),
		new IntVec2(0, 1),
		new IntVec2(0, -1)
	};

	/// <summary>
	/// Direction along an edge: top and bottom edges run along columns, left and right edges along
	/// rows.
	/// </summary>
	private static IntVec2[] connLengthOffsets = new IntVec2[4]
	{
		new IntVec2(0, 1),
		new IntVec2(0, 1),
		new IntVec2(1, 0),
		new IntVec2(1, 0)
	};

	private static MapDirections selectedConnDirection;

	private static int connDirectionIndex;

	private static string connTypeStr;

	private static IntVec2 connBaseCoord;

	private static IntVec2 connStartCoord;

	private static MapDirections connDirection;

	private static bool connIsRequired;

	private static int connLength;

	private static int connStartIndex;

	private static int connPosCount;

	/// <summary>
	/// Copies the grid, lets LayoutGeneratorHelper find its connection tiles and pave those facing
	/// givenDirection into usedConnList, and aligns a random one of them with startPosition.
	/// CanPlaceGrid result 2 rejects the grid, 1 writes its tiles without loading a Room, and any
	/// other value also loads one. Remaining connection runs become new open connections.
	/// </summary>
	private static bool PlaceTileGrid(IntVec2 startPosition, MapDirections givenDirection, RoomStub givenStub, TileGrid givenGrid, bool isRoom)
	{
		if (roomContainer == null || hallContainer == null)
		{
			return false;
		}
		placedGrid = new TileGrid(givenGrid);
		foundConnDict.Clear();
		usedConnList.Clear();
		LayoutGeneratorHelper.GetAdjustedTileGrid(ref placedGrid, givenStub, ref foundConnDict, isRoom);
		LayoutGeneratorHelper.PaveConnectionPaths(ref placedGrid, givenDirection, ref foundConnDict, ref usedConnList);
		// Without a matching connection the anchor becomes zero, so the grid's corner is put at
		// startPosition.
		if (usedConnList.Count == 0 && givenStub.type != RoomType.Start && !Level.isBossRushMode)
		{
			Debug.LogError(givenStub.name + " doesn't have connections!! " + startPosition.y + " | " + startPosition.x + " || " + foundConnDict.Count);
		}
		queueLoadRoom = true;
		// The offset puts the anchor tile on startPosition: start (40, 52) with anchor (0, 8)
		// gives offset (40, 44).
		roomConnOffset = startPosition - ((usedConnList.Count > 0) ? usedConnList[UnityEngine.Random.Range(0, usedConnList.Count)] : IntVec2.zero);
		switch (LayoutGeneratorHelper.CanPlaceGrid(placedGrid, currentTileGrid, roomConnOffset))
		{
		case 1:
			queueLoadRoom = false;
			break;
		case 2:
			return false;
		}
		if (queueLoadRoom)
		{
			if (isRoom)
			{
				// Room sections match the grid size; the Room object is shifted 2 columns and 4
				// rows, the room padding.
				Level.GridRoomTupleList.Add(new Tuple<TileGridSection, Room>(new TileGridSection(Level.tileGrid, roomConnOffset.x, roomConnOffset.y, placedGrid.RowCount, placedGrid.ColCount), Room.Load(givenStub.name, true, roomContainer, new Vector3(roomConnOffset.y + 2, -roomConnOffset.x - 4))));
			}
			else
			{
				// Hallway sections are widened by 4 rows and 2 columns on every side, and the Room
				// object is placed unshifted.
				Level.GridHallTupleList.Add(new Tuple<TileGridSection, Room>(new TileGridSection(Level.tileGrid, roomConnOffset.x - 4, roomConnOffset.y - 2, placedGrid.RowCount + 8, placedGrid.ColCount + 4), Room.Load(givenStub.name, true, hallContainer, new Vector3(roomConnOffset.y, -roomConnOffset.x))));
			}
		}
		for (int i = 0; i < placedGrid.RowCount; i++)
		{
			for (int j = 0; j < placedGrid.ColCount; j++)
			{
				if (placedGrid[i, j] != null)
				{
					// With removeAllPits, each pit becomes centre floor with its doodad layers on
					// and a random horizontal flip.
					if (Level.removeAllPits && placedGrid[i, j].terrain == Tile.TerrainType.Pit)
					{
						placedGrid[i, j].terrain = Tile.TerrainType.Floor;
						placedGrid[i, j].pitOverrideType = Tile.FloorType.Center;
						placedGrid[i, j].layers["Floor"].hasDoodad = true;
						placedGrid[i, j].layers["FloorDoodad"].hasDoodad = true;
						placedGrid[i, j].layers["FloorDoodad2"].hasDoodad = true;
						placedGrid[i, j].layers["FloorDoodad3"].hasDoodad = true;
						placedGrid[i, j].layers["Floor"].flipX = (UnityEngine.Random.value > 0.5f);
					}
					// Only non-null cells are written, so empty parts of the placed grid leave
					// existing tiles untouched.
					currentTileGrid[roomConnOffset.x + i, roomConnOffset.y + j] = placedGrid[i, j];
				}
			}
		}
		switch (givenStub.type)
		{
		case RoomType.Treasure:
			treasureRoomCreated = true;
			break;
		}
		// Rooms placed after phase one add no connections; hallways still do.
		if (isRoom && disableConnections)
		{
			return true;
		}
		// The incoming side is excluded. The first pass always marks a side, then the chance drops
		// to 0.75; with 3 sides the loop bound shrinks as sides are removed, so one side is marked
		// and a second with 75% chance.
		List<MapDirections> mapDirectionsList = GetMapDirectionsList();
		mapDirectionsList.Remove(givenDirection);
		for (int k = 0; k < connQueueBuilds.Length; k++)
		{
			connQueueBuilds[k] = false;
		}
		calcConnectionSpawnChance = 1f;
		for (int l = 0; l < mapDirectionsList.Count; l++)
		{
			if (UnityEngine.Random.value > calcConnectionSpawnChance)
			{
				continue;
			}
			calcConnectionSpawnChance *= 0.75f;
			selectedConnDirection = mapDirectionsList[UnityEngine.Random.Range(0, mapDirectionsList.Count)];
			switch (selectedConnDirection)
			{
			case MapDirections.North:
				connQueueBuilds[0] = true;
				break;
			case MapDirections.South:
				connQueueBuilds[1] = true;
				break;
			case MapDirections.East:
				connQueueBuilds[2] = true;
				break;
			case MapDirections.West:
				connQueueBuilds[3] = true;
				break;
			}
			mapDirectionsList.Remove(selectedConnDirection);
		}
		// Each connection tile not yet used starts a run that walks along the edge while tiles
		// remain in foundConnDict, marking each used. Runs under 4 tiles are dropped; otherwise a
		// 4-aligned start is chosen, so a run of 9 gives 2 slots at index 0 or 4.
		foreach (KeyValuePair<IntVec2, Tile> item in foundConnDict)
		{
			if (usedConnList.Contains(item.Key))
			{
				continue;
			}
			connBaseCoord = item.Key;
			connStartCoord = item.Key + roomConnOffset;
			connTypeStr = item.Value.connection.ToString();
			connIsRequired = connTypeStr.Contains("Required");
			// The side comes from the connection type's name: Top, Bottom, Right and Left map to
			// indices 0 to 3; any other name is skipped.
			connDirectionIndex = (connTypeStr.Contains("Top") ? 0 : (connTypeStr.Contains("Bottom") ? 1 : (connTypeStr.Contains("Right") ? 2 : (connTypeStr.Contains("Left") ? 3 : (-1)))));
			if (connDirectionIndex == -1)
			{
				continue;
			}
			connDirection = connMapDirections[connDirectionIndex];
			connStartCoord += connDirOffsets[connDirectionIndex];
			connLength = 0;
			while (foundConnDict.ContainsKey(connBaseCoord))
			{
				usedConnList.Add(connBaseCoord);
				connBaseCoord += connLengthOffsets[connDirectionIndex];
				connLength++;
			}
			if (connLength < 4)
			{
				continue;
			}
			connPosCount = Mathf.FloorToInt(connLength / 4);
			connStartIndex = 4 * UnityEngine.Random.Range(0, connPosCount);
			connStartCoord += connLengthOffsets[connDirectionIndex] * connStartIndex;
			connectionDict[connDirection].Add(connStartCoord);
			// Required connections and sides marked for this placement also become priority
			// connections.
			if (connIsRequired || connQueueBuilds[connDirectionIndex])
			{
				priorityConnDict[connDirection].Add(connStartCoord);
			}
		}
		return true;
	}

	/// <summary>
	/// For each leftover connection, tries the end rooms that connect on the opposite side, each
	/// once, starting after a random index, until one fits. With no candidates nothing is placed.
	/// </summary>
	private static void AddDeadEndRooms(Dictionary<MapDirections, List<IntVec2>> givenDict)
	{
		foreach (KeyValuePair<MapDirections, List<IntVec2>> item in givenDict)
		{
			MapDirections oppo = GetOppositeDirection(item.Key);
			List<RoomStub> endRoomList = new List<RoomStub>(mainEndRoomDict[oppo]);
			// As in GetAvailableRoom, a scene with no tier prefix keeps every end room.
			if (tierPrefixDict.ContainsKey(sceneName))
				endRoomList = endRoomList.Where((RoomStub p) => p.name.Contains("_ge_") || p.name.Contains(tierPrefixDict[sceneName])).ToList();
			int count2 = endRoomList.Count;
			foreach (IntVec2 value in item.Value)
			{
				int index = UnityEngine.Random.Range(0, endRoomList.Count);
				for (int i = 0; i < count2; i++)
				{
					index = (index + 1) % count2;
					RoomStub endStub = endRoomList[index];
					if (PlaceRoom(value, item.Key, endStub, isRandom: false))
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Samples empty cells every 4 tiles, from row 8 and column 10 to 8 tiles from the far edges,
	/// and checks for floor 4 tiles away. A cell is marked when floor lies on two opposite sides
	/// and not on the other two, or on two adjacent sides with no floor at their diagonal; each
	/// marked 4x4 block is then filled with floor if entirely empty.
	/// </summary>
	private static void FillMissedConnections()
	{
		List<IntVec2> list = new List<IntVec2>();
		int rowEnd = currentTileGrid.RowCount - stagePadding;
		int colEnd = currentTileGrid.ColCount - stagePadding;
		for (int i = stagePadding; i < rowEnd; i += floorBlockSize)
		{
			for (int j = 10; j < colEnd; j += floorBlockSize)
			{
				if (currentTileGrid[i, j] != null)
				{
					continue;
				}
				bool floorAbove = IsFloorTile(currentTileGrid[i - floorBlockSize, j]);
				bool floorBelow = IsFloorTile(currentTileGrid[i + floorBlockSize, j]);
				bool floorRight = IsFloorTile(currentTileGrid[i, j + floorBlockSize]);
				bool floorLeft = IsFloorTile(currentTileGrid[i, j - floorBlockSize]);
				if ((floorAbove && floorBelow && !floorRight && !floorLeft) || (floorRight && floorLeft && !floorAbove && !floorBelow) || (floorAbove && floorRight && !IsFloorTile(currentTileGrid[i - floorBlockSize, j + floorBlockSize])) || (floorAbove && floorLeft && !IsFloorTile(currentTileGrid[i - floorBlockSize, j - floorBlockSize])) || (floorBelow && floorRight && !IsFloorTile(currentTileGrid[i + floorBlockSize, j + floorBlockSize])) || (floorBelow && floorLeft && !IsFloorTile(currentTileGrid[i + floorBlockSize, j - floorBlockSize])))
				{
					list.Add(new IntVec2(i, j));
				}
			}
		}
		// One shared Hallway stub tags every filled tile.
		RoomStub filler = new RoomStub(RoomType.Hallway);
		int count = list.Count;
		for (int k = 0; k < count; k++)
		{
			IntVec2 tileCoord = list[k];
			// Only fully empty blocks are filled, so no placed tile is overwritten.
			bool blockEmpty = true;
			for (int l = 0; l < floorBlockSize; l++)
			{
				for (int m = 0; m < floorBlockSize; m++)
				{
					if (currentTileGrid[tileCoord.x + l, tileCoord.y + m] != null)
					{
						blockEmpty = false;
					}
				}
			}
			if (!blockEmpty)
			{
				continue;
			}
			for (int n = 0; n < floorBlockSize; n++)
			{
				for (int colOffset = 0; colOffset < floorBlockSize; colOffset++)
				{
					currentTileGrid[tileCoord.x + n, tileCoord.y + colOffset] = new Tile(Tile.TerrainType.Floor);
					currentTileGrid[tileCoord.x + n, tileCoord.y + colOffset].roomStub = filler;
				}
			}
		}
	}

	/// <summary>
	/// Null tiles and any terrain other than Floor, pits included, count as not floor.
	/// </summary>
	private static bool IsFloorTile(Tile givenTile)
	{
		if (givenTile != null)
		{
			return givenTile.terrain == Tile.TerrainType.Floor;
		}
		return false;
	}

	/// <summary>
	/// For each placed room, refreshes its connection tiles, finds each in the shared grid using
	/// the section offset plus givenOffset, and steps one tile outward by the connection's side. If
	/// that neighbour is empty or neither floor nor pit, the room's tile loses its connection.
	/// </summary>
	private static void RemoveExtraConnectionsFromSectionList(List<Tuple<TileGridSection, Room>> givenList, IntVec2 givenOffset)
	{
		IntVec2 otherConnectionOffset = new IntVec2(givenOffset.x, givenOffset.y);
		foreach (Tuple<TileGridSection, Room> given in givenList)
		{
			IntVec2 tilesectionOffset = otherConnectionOffset + new IntVec2(given.First.rowOffset, given.First.colOffset);
			given.Second.SetConnectionInfo();
			foreach (Tile item in given.Second.allConnections)
			{
				IntVec2 intVec = tilesectionOffset + new IntVec2(item.row, item.col);
				switch (currentTileGrid[intVec.x, intVec.y].connection)
				{
				case Tile.ConnectionType.TopOptional:
					intVec.x--;
					break;
				case Tile.ConnectionType.TopRequired:
					intVec.x--;
					break;
				case Tile.ConnectionType.BottomOptional:
					intVec.x++;
					break;
				case Tile.ConnectionType.BottomRequired:
					intVec.x++;
					break;
				case Tile.ConnectionType.LeftOptional:
					intVec.y--;
					break;
				case Tile.ConnectionType.LeftRequired:
					intVec.y--;
					break;
				case Tile.ConnectionType.RightOptional:
					intVec.y++;
					break;
				case Tile.ConnectionType.RightRequired:
					intVec.y++;
					break;
				}
				if (currentTileGrid[intVec.x, intVec.y] == null || (currentTileGrid[intVec.x, intVec.y].terrain != Tile.TerrainType.Floor && currentTileGrid[intVec.x, intVec.y].terrain != Tile.TerrainType.Pit))
				{
					item.connection = Tile.ConnectionType.None;
				}
			}
		}
	}

	/// <summary>
	/// None, or any other value, maps to None.
	/// </summary>
	private static MapDirections GetOppositeDirection(MapDirections dir)
	{
		switch (dir)
		{
		case MapDirections.North:
			return MapDirections.South;
		case MapDirections.South:
			return MapDirections.North;
		case MapDirections.East:
			return MapDirections.West;
		case MapDirections.West:
			return MapDirections.East;
		default:
			return MapDirections.None;
		}
	}

	/// <summary>
	/// With 75% chance, priority connections are tried first: sides are drawn at random without
	/// repeats until one has entries. Otherwise, or when none do, all connections are tried the
	/// same way; with nothing open it returns None at zero.
	/// </summary>
	private static ConnectionInfo GetRandomConnection()
	{
		List<MapDirections> mapDirectionsList = GetMapDirectionsList();
		int count = mapDirectionsList.Count;
		int connCount = 0;
		if (UnityEngine.Random.value < 0.75f)
		{
			for (int i = 0; i < count; i++)
			{
				MapDirections mapDirections = mapDirectionsList[UnityEngine.Random.Range(0, mapDirectionsList.Count)];
				connCount = priorityConnDict[mapDirections].Count;
				if (connCount > 0)
				{
					return new ConnectionInfo(mapDirections, priorityConnDict[mapDirections][UnityEngine.Random.Range(0, connCount)]);
				}
				mapDirectionsList.Remove(mapDirections);
			}
		}
		mapDirectionsList = GetMapDirectionsList();
		count = mapDirectionsList.Count;
		for (int j = 0; j < count; j++)
		{
			MapDirections mapDirections2 = mapDirectionsList[UnityEngine.Random.Range(0, mapDirectionsList.Count)];
			connCount = connectionDict[mapDirections2].Count;
			if (connCount > 0)
			{
				return new ConnectionInfo(mapDirections2, connectionDict[mapDirections2][UnityEngine.Random.Range(0, connCount)]);
			}
			mapDirectionsList.Remove(mapDirections2);
		}
		return new ConnectionInfo(MapDirections.None, IntVec2.zero);
	}

	/// <summary>
	/// Same preference as GetRandomConnection but for one side, and priority is always checked
	/// first.
	/// </summary>
	private static ConnectionInfo GetDirectionConnection(MapDirections givenDir)
	{
		int connCount = priorityConnDict[givenDir].Count;
		if (connCount > 0)
		{
			return new ConnectionInfo(givenDir, priorityConnDict[givenDir][UnityEngine.Random.Range(0, connCount)]);
		}
		connCount = connectionDict[givenDir].Count;
		if (connCount > 0)
		{
			return new ConnectionInfo(givenDir, connectionDict[givenDir][UnityEngine.Random.Range(0, connCount)]);
		}
		return new ConnectionInfo(MapDirections.None, IntVec2.zero);
	}

	/// <summary>
	/// Strict comparison keeps the first of equal distances, and priority entries are scanned
	/// first, so they win ties. If every connection sits at givenPosition, or none exist, it
	/// returns None at zero.
	/// </summary>
	private static ConnectionInfo GetFurthestConnectionInfo(IntVec2 givenPosition)
	{
		ConnectionInfo result = new ConnectionInfo(MapDirections.None, IntVec2.zero);
		float furthestDistance = 0f;
		foreach (KeyValuePair<MapDirections, List<IntVec2>> item in priorityConnDict)
		{
			List<IntVec2> value = item.Value;
			int count = value.Count;
			for (int i = 0; i < count; i++)
			{
				float distance = IntVec2.Distance(givenPosition, value[i]);
				if (!(distance > furthestDistance))
				{
					continue;
				}
				furthestDistance = distance;
				result = new ConnectionInfo(item.Key, value[i]);
			}
		}
		foreach (KeyValuePair<MapDirections, List<IntVec2>> item2 in connectionDict)
		{
			List<IntVec2> value2 = item2.Value;
			int count2 = value2.Count;
			for (int j = 0; j < count2; j++)
			{
				float distance = IntVec2.Distance(givenPosition, value2[j]);
				if (!(distance > furthestDistance))
				{
					continue;
				}
				furthestDistance = distance;
				result = new ConnectionInfo(item2.Key, value2[j]);
			}
		}
		return result;
	}

	/// <summary>
	/// Only the four cardinal keys; None is never a key.
	/// </summary>
	private static Dictionary<MapDirections, List<T>> GetMapDirectionsDict<T>()
	{
		return new Dictionary<MapDirections, List<T>>
		{
			{
				MapDirections.North,
				new List<T>()
			},
			{
				MapDirections.South,
				new List<T>()
			},
			{
				MapDirections.East,
				new List<T>()
			},
			{
				MapDirections.West,
				new List<T>()
			}
		};
	}

	private static List<MapDirections> GetMapDirectionsList()
	{
		return new List<MapDirections>
		{
			MapDirections.North,
			MapDirections.South,
			MapDirections.East,
			MapDirections.West
		};
	}

	/// <summary>
	/// The two connection fields are combined as flags, and the stub joins each side's list whose
	/// flag it has: a North and East stub goes into both lists.
	/// </summary>
	private static void AddToRoomDict(RoomStub givenRoom, ref Dictionary<MapDirections, List<RoomStub>> givenDict)
	{
		MapDirections mapDirections = givenRoom.optionalConnections | givenRoom.requiredConnections;
		foreach (MapDirections item in givenDict.Keys)
		{
			if (mapDirections.HasFlag(item))
			{
				givenDict[item].Add(givenRoom);
			}
		}
	}

	/// <summary>
	/// A held NPC token forces the matching room, or the cursed store unless cursedDisabled.
	/// Otherwise the tailor leaves the pool unless some active player may still enhance an outfit,
	/// and the banker leaves it in boss rush or above 500 platinum; removals last until the next
	/// run reset. A random pool room is returned, or the cursed store with 35% chance; an empty
	/// pool gives the collector or the cursed store.
	/// </summary>
	private static RoomStub GetMiscRoom(bool cursedDisabled = false)
	{
		string npcTokenID = Inventory.GetNpcTokenID();
		switch (npcTokenID)
		{
		case "TokenShuffler":
			return shufflerRoom;
		case "TokenDoctor":
			return doctorRoom;
		case "TokenCollector":
			return collectorRoom;
		case "TokenTailor":
			return tailorRoom;
		case "TokenBanker":
			return bankerRoom;
		case "TokenPinata":
			return pinataRoom;
		default:
		{
			if (!cursedDisabled && npcTokenID == "TokenCursed")
			{
				return cursedStoreRoom;
			}
			bool tailorAllowed = false;
			foreach (Player activePlayer in GameController.activePlayers)
			{
				if (!(activePlayer == null))
				{
					if (activePlayer.outfitEnhanceAllowStat.CurrentValue)
					{
						tailorAllowed = true;
						if (RunData.prdDict.ContainsKey(activePlayer.playerID) && RunData.prdDict[activePlayer.playerID] != null && RunData.prdDict[activePlayer.playerID].outFitEnhanced)
						{
							tailorAllowed = false;
						}
					}
					if (tailorAllowed)
					{
						break;
					}
				}
			}
			if (!tailorAllowed)
			{
				availableMiscList.Remove(tailorRoom);
			}
			if (Level.isBossRushMode || (Player.platWallet != null && Player.platWallet.balance > 500))
			{
				availableMiscList.Remove(bankerRoom);
			}
			if (availableMiscList.Count > 0)
			{
				return (cursedDisabled || UnityEngine.Random.value > cursedRoomChance) ? availableMiscList[UnityEngine.Random.Range(0, availableMiscList.Count)] : cursedStoreRoom;
			}
			return cursedDisabled ? collectorRoom : cursedStoreRoom;
		}
		}
	}

	private static RoomStub GetAvailableRoom(IntVec2 startPosition, MapDirections incomingDirection, bool isRandom)
	{
		// Floor plans may repeat, while regular rooms already placed are excluded.
		List<RoomStub> list = (isRandom ? mainFloorPlanDict[incomingDirection] : mainRoomDict[incomingDirection].Except(createdRoomsList).ToList());
		if (tierPrefixDict.ContainsKey(sceneName))
		{
			list = list.Where((RoomStub p) => p.name.Contains("_ge_") || p.name.Contains(tierPrefixDict[sceneName])).ToList();
		}
		int count = list.Count;
		// Each draw either returns a room or removes a blocked Treasure room, so after count draws
		// the list is exhausted and null is returned.
		for (int i = 0; i < count; i++)
		{
			bool isBlocked = false;
			RoomStub roomStub = list[UnityEngine.Random.Range(0, list.Count)];
			switch (roomStub.type)
			{
			case RoomType.Treasure:
				isBlocked = treasureRoomCreated;
				break;
			}
			if (isBlocked)
			{
				list.Remove(roomStub);
			}
			else
			{
				return roomStub;
			}
		}
		return null;
	}

	/// <summary>
	/// Loads a room on first request or when its cached entry is null, then reuses the cached
	/// instance.
	/// </summary>
	private static Room GetRoomFromLevelDict(string roomName)
	{
		if (!Level.LoadedRoomDict.ContainsKey(roomName) || Level.LoadedRoomDict[roomName] == null)
		{
			Level.LoadedRoomDict[roomName] = Room.Load(roomName);
		}
		return Level.LoadedRoomDict[roomName];
	}
}
