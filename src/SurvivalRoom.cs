/*
 * Locks a room into a wave fight and releases it once its enemies are gone. A player touching the
 * first room's trigger calls Activate, which builds gate units along the room's open connections
 * from the Room script's tile lists, raises retractable walls and starts the enemy factories.
 * Update then polls the room. If no player is alive, the whole chain resets. Once every factory is
 * cleared, the room hands the same gates, walls and hazard list to the room with the next order,
 * so only the last room lowers the gates. Start must run before Activate, because it finds the
 * Room and creates the gate holders.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SurvivalRoom : MonoBehaviour
{
    //room content spawning/clear
    public delegate void OnSurvivalRoomClearEventHandler();
    /// <summary>
    /// Invoked from Disable only when a room is cleared with gate logic, which in a chain means
    /// just the last room.
    /// </summary>
    public static OnSurvivalRoomClearEventHandler onSurvivalRoomClearEventHandlers;

    public string treasureChestLootID = "TreasureChestSmall";

    private static GameObject _prefab;
    public static GameObject Prefab {
        // Loaded on first access and kept in the static field for every later caller.
        get { return _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/Environment/SurvivalRoom.prefab")); }
    }

    /// <summary>
    /// In a chain each room waits only on its own factories; a lone room takes every factory under
    /// the Room.
    /// </summary>
    public EnemyFactory[] enemyFactories;
    private RetractableWall[] retractableWalls;
    public bool roomCleared;
    public bool triggered;
    public bool spawnTreasureChest;
    private Room roomScript;
    private Vector3 roomPos;

    private static GameObject horGatePrefab;
    private static GameObject vertGatePrefab;

    private GameObject northGate;
    private GameObject southGate;
    private GameObject eastGate;
    private GameObject westGate;
    private bool gatesInstantiated;
    /// <summary>
    /// Seconds between living-player checks in Update; Awake sets it to 1.
    /// </summary>
    private float checkPlayerStatusInterval;

    /// <summary>
    /// Walls are built in this order, and each direction maps to one gate holder and one connection
    /// list of the Room.
    /// </summary>
    private static MapDirections[] validWallTypes = new MapDirections[4]{MapDirections.North, MapDirections.South, MapDirections.East, MapDirections.West };
    /// <summary>
    /// Offsets added to each gate unit's world position after it is placed at its tile; West adds
    /// nothing.
    /// </summary>
    private static Vector3 northGateOffset = new Vector3(-3, 0, 0);
    private static Vector3 southGateOffset = new Vector3(-3, -4, 0);
    private static Vector3 eastGateOffset = new Vector3(1, 0, 0);
    private static Vector3 westGateOffset = new Vector3(0, 0, 0);

    //trigger event
    private List<TriggerEvent> triggerEvents;
    /// <summary>
    /// Player whose contact activated the room; in Activate every other player is teleported to
    /// them.
    /// </summary>
    private int targetPlayerID = 0;
    private Player targetPlayer;

    //SR chain
    public int order;
    /// <summary>
    /// Every SurvivalRoom under the same Room, sorted by order, this one included.
    /// </summary>
    private SurvivalRoom[] survivalRooms;
    /// <summary>
    /// Handle of the player-check stopwatch, replaced each time it restarts.
    /// </summary>
    private int intervalStopwatchID = -1;

    private HazardRoom hazardRoom;
    /// <summary>
    /// Hazard rooms triggered so far in the chain; each room passes its list to the next, so the
    /// final clear or a reset can shut all of them down.
    /// </summary>
    [HideInInspector]
    public List<HazardRoom> hazardRoomList;

    /// <summary>
    /// Optional child named Checkpoint; when present, it becomes each player's respawn point on
    /// activation.
    /// </summary>
    private Transform checkpointTrans;

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Contact after activation or clearing is ignored, and triggerEvents is null for rooms
        // with order above 0, so those rooms only start through EnableNextRooms.
        if (triggered) return;
        if (triggerEvents == null) return;
        foreach (TriggerEvent e in triggerEvents)
        {
            if (!e.CheckCollision(col)) continue;

            // The contact collider sits on a child of the player, so the Player is read from its
            // parent.
            targetPlayer = col.transform.parent.GetComponent<Player>();
            targetPlayerID = targetPlayer.playerID;
            Activate();
            break;
        }
    }

    public void Awake()
    {
        // Only the first room of a chain listens for contact; the two events match colliders with
        // those names and the Player tag on any layer.
        if (order == 0)
        {
            triggerEvents = new List<TriggerEvent>
            {
                new TriggerEvent("AllyFloorContact", "Player"),
                new TriggerEvent("IgnoreFloorContact", "Player")
            };
        }

        roomCleared = false;
        gatesInstantiated = false;
        checkPlayerStatusInterval = 1.0f;

        // Gate prefabs are static: the first instance loads them and all instances share them.
        if (horGatePrefab == null)
        {
            horGatePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/HorGateUnit.prefab");
        }
        if (vertGatePrefab == null)
        {
            vertGatePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/VertGateUnit.prefab");
        }

        hazardRoom = GetComponent<HazardRoom>();
        checkpointTrans = transform.Find("Checkpoint");

        var colliders = GetComponents<BoxCollider2D>();
        foreach (var col in colliders)
        {
            // All these colliders are on this object, so this moves the trigger object onto the
            // player-detector layer.
            col.gameObject.layer = ChaosCollisions.layerPlayerDetector;
        }
    }

    public void Start()
    {
        //find room script
        Transform roomLocator = transform;
        // Walks up from this object, searching each ancestor's subtree for a Room, and stops at
        // the first hit or after passing the root.
        while (roomScript == null)
        {
            if (roomLocator == null) break;
            else
            {
                roomScript = roomLocator.GetComponentInChildren<Room>();
                roomLocator = roomLocator.parent;
            }
        }
        // Without a Room there is nothing to lock, so the room is marked triggered and cleared,
        // which makes the contact handler and Update return at once.
        if (roomScript == null)
        {
            triggered = true;
            roomCleared = true;
            return;
        }

        GameObject survivalRoom = roomScript.gameObject;
        roomPos = roomScript.transform.position;

        retractableWalls = survivalRoom.GetComponentsInChildren<RetractableWall>();

        //set up multi sr
        survivalRooms = survivalRoom.GetComponentsInChildren<SurvivalRoom>().OrderBy(x => x.order).ToArray();
        //in multi sr, each "room" contains an SR script.  these might not be ordered though, so they're ordered by var
        if (survivalRooms.Length <= 1)
        {
            enemyFactories = survivalRoom.GetComponentsInChildren<EnemyFactory>();
        }
        else
        {
            enemyFactories = GetComponentsInChildren<EnemyFactory>();
            //otherwise grab the factories only from this "room"
        }
        // A room with no factories could never spawn anything, so it counts as finished from the
        // start and never locks.
        if (enemyFactories.Length == 0)
        {
            //no factories in this room, so don't trigger
            triggered = true;
            roomCleared = true;
        }

        //set up gate attachment locations
        northGate = new GameObject();
        northGate.transform.SetParent(transform);
        northGate.name = "NorthGate";
        northGate.transform.position = roomPos;
        southGate = new GameObject();
        southGate.transform.SetParent(transform);
        southGate.transform.position = roomPos;
        southGate.name = "SouthGate";
        eastGate = new GameObject();
        eastGate.transform.SetParent(transform);
        eastGate.transform.position = roomPos;
        eastGate.name = "EastGate";
        westGate = new GameObject();
        westGate.transform.SetParent(transform);
        westGate.transform.position = roomPos;
        westGate.name = "WestGate";
    }



    /// <summary>
    /// Sizes colliders from a wall section's first and last tile positions, in units local to
    /// gateObj, the section's first unit. distance counts tiles: a run from column 5 to column 8
    /// gives 3 + 1 = 4.
    /// </summary>
    public void GenerateWallCollider(MapDirections validWallType, Vector3 startPos, Vector3 endPos, GameObject gateObj)
    {

        float distance = Vector2.Distance(startPos, endPos) + 1;
        BoxCollider2D col;
        switch (validWallType)
        {
            // North adds three colliders on named children; with distance 4 the lower one is 6 by
            // 2, centered 2 units along and 1 up.
            case MapDirections.North:
                col = gateObj.transform.Find("NorthCollider/LowerWallCollider").gameObject.AddComponent<BoxCollider2D>();
                col.size = new Vector2(distance + 2, 2);
                col.offset = new Vector2(distance / 2.0f, 1.0f);
                col = gateObj.transform.Find("NorthCollider/UpperWallCollider").gameObject.AddComponent<BoxCollider2D>();
                col.size = new Vector2(distance + 2, 5);
                col.offset = new Vector2(distance / 2.0f, 3.5f);
                col = gateObj.transform.Find("NorthCollider").gameObject.AddComponent<BoxCollider2D>();
                col.size = new Vector2(distance + 2, 6);
                col.offset = new Vector2(distance / 2.0f, 3.0f);
                break;
            case MapDirections.South:
                col = gateObj.AddComponent<BoxCollider2D>();
                col.size = new Vector2(distance + 2, 6);
                col.offset = new Vector2(distance / 2.0f, 0);
                break;
            // East and West colliders are 6 wide and extend downward from the unit, covering the
            // tiles plus the wall height; the East one sits right of the unit's origin and the
            // West one left.
            case MapDirections.East:
                startPos.x += 1;
                startPos.y = -startPos.y -1;
                col = gateObj.AddComponent<BoxCollider2D>();
                col.size = new Vector2(6, distance + 1 + WallGenerator.wallHeight);
                col.offset = new Vector2(3, -distance / 2.0f + 1);
                break;
            case MapDirections.West:
            default:
                startPos.y = -startPos.y - 1;
                col = gateObj.AddComponent<BoxCollider2D>();
                col.size = new Vector2(6, distance + 1 + WallGenerator.wallHeight);
                col.offset = new Vector2(-3, -distance / 2.0f + 1);
                break;
        }
    }

    /// <summary>
    /// gatePos and the tiles are in column,row coordinates. A section ends at the list's last tile
    /// or where the next tile is more than 1 away: tile (4,0) followed by (5,0) continues, but
    /// followed by (7,0) it ends.
    /// </summary>
    public bool IsEndOfWallSection(Vector3 gatePos, int conCount, List<Tile> connectionList, float roomPosZ)
    {
        //is last tile
        if ((conCount + 1) >= connectionList.Count)
        {
            return true;
        }

        Tile nextTile = connectionList[conCount + 1];
        Vector3 contactPos = new Vector3(nextTile.col, nextTile.row, roomPosZ);
        //is disconnected
        if (Vector3.Distance(gatePos, contactPos) > 1.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the horizontal prefab for North and South and the vertical one otherwise; newGate hands
    /// the spawned unit back, so the caller can keep the first unit of a section.
    /// </summary>
    public void SpawnVisualUnit(Vector3 position, MapDirections validWallType, ref GameObject newGate)
    {
        if (validWallType == MapDirections.North || validWallType == MapDirections.South)
        {
            newGate = Instantiate(horGatePrefab, position, Quaternion.identity);
        }
        else
        {
            newGate = Instantiate(vertGatePrefab, position, Quaternion.identity);
        }

        switch (validWallType)
        {
            case MapDirections.North:
                newGate.transform.SetParent(northGate.transform);
                // The offset is added after parenting, so it shifts the unit from the spot its
                // tile gave it.
                newGate.transform.position += northGateOffset;
                break;
            case MapDirections.South:
                newGate.transform.SetParent(southGate.transform);
                newGate.transform.position += southGateOffset;
                break;
            case MapDirections.East:
                newGate.transform.SetParent(eastGate.transform);
                // Side units switch on their own collider child; horizontal units rely on the
                // colliders that GenerateWallCollider adds.
                newGate.transform.Find("EastCollider").gameObject.SetActive(true);
                newGate.transform.position += eastGateOffset;
                break;
            case MapDirections.West:
            default:
                newGate.transform.SetParent(westGate.transform);
                newGate.transform.Find("WestCollider").gameObject.SetActive(true);
                newGate.transform.position += westGateOffset;
                break;
        }
    }


    /// <summary>
    /// Runs once per room, since gatesInstantiated blocks a second build. SetConnectionInfo is
    /// called first so the four connection lists are filled before they are read.
    /// </summary>
    public void InstantiateWalls()
    {

        if (gatesInstantiated) return;
        roomScript.SetConnectionInfo();
        Vector3 startPos = Vector3.zero;
        Vector3 endPos = Vector3.zero;
        GameObject gateSpawnee = null;
        GameObject gateSection = null;
        Tile conTile = null;
        GameObject gate = null;
        int sizeCount = 0;

        Vector3 sectionStartPos = Vector3.zero;

        //generate wall type for all 4 directions
        foreach (MapDirections validWallType in validWallTypes)
        {
            List<Tile> pickedList = null;
            switch (validWallType)
            {
                case MapDirections.North:
                    pickedList = roomScript.topConnections;
                    break;
                case MapDirections.South:
                    pickedList = roomScript.bottomConnections;
                    break;
                case MapDirections.East:
                    pickedList = roomScript.rightConnections;
                    break;
                case MapDirections.West:
                    pickedList = roomScript.leftConnections;
                    break;
            }

            // A direction without a connection list gets no gate.
            if (pickedList == null) continue;
            sizeCount = 0;

            for (int conCount = 0; conCount < pickedList.Count; conCount++)
            {
                conTile = pickedList[conCount];
                // startPos keeps the positive row for distance checks. endPos negates the row
                // because world y falls as rows rise, and a unit is spawned at roomPos + endPos.
                startPos = new Vector3(conTile.col, conTile.row, roomPos.z);
                //start and end points for collider starts at 0,0
                endPos = new Vector3(conTile.col, -conTile.row, roomPos.z);
                gateSpawnee = null;

                // A new section begins: drop the previous section's first unit and remember where
                // this section starts.
                if (sizeCount == 0)
                {
                    gateSection = null;
                    sectionStartPos = startPos;
                }

                //start and end points for the gremlins use the total grid coords
                //vert/hor window gremlin just has the window, doesn't account for the doors
                //handle hori gates
                if (validWallType == MapDirections.North
                     || validWallType == MapDirections.South)
                {
                    // Horizontal gates place one unit per four tiles, on tiles 4, 8, 12 of a run.
                    // The section collider is made only when one of those tiles is also the run's
                    // last tile, and only then does the count restart.
                    sizeCount++;
                    if (sizeCount % 4 == 0)
                    {
                        SpawnVisualUnit(roomPos + endPos, validWallType, ref gateSpawnee);
                        if (gateSection == null)
                        {
                            gateSection = gateSpawnee;
                        }

                        if (IsEndOfWallSection(startPos, conCount, pickedList, roomPos.z))
                        {
                            GenerateWallCollider(validWallType, sectionStartPos, startPos, gateSection);
                            sizeCount = 0;
                        }
                    }
                }
                //handle verticle gates
                else
                {
                    // The first tile of a vertical section also gets wallHeight minus 1 units
                    // stacked above it. With wallHeight 3, these sit 1 and 2 units up.
                    if (sizeCount == 0)
                    {
                        for (int i = 1; i < WallGenerator.wallHeight; i++)
                        {
                            SpawnVisualUnit(roomPos + endPos + (Vector3.up * i), validWallType, ref gateSpawnee);
                        }
                    }

                    sizeCount++;

                    // One unit per tile. Because this comes after the stacked units, gateSection
                    // becomes the unit at the first tile rather than a stacked one.
                    SpawnVisualUnit(roomPos + endPos, validWallType, ref gateSpawnee);

                    if (gateSection == null)
                    {
                        gateSection = gateSpawnee;
                    }

                    // Vertical sections close at every run end, so each run gets one collider.
                    if (IsEndOfWallSection(startPos, conCount, pickedList, roomPos.z))
                    {
                        GenerateWallCollider(validWallType, sectionStartPos, startPos, gateSection);
                        sizeCount = 0;
                    }
                }
            }
        }
        gatesInstantiated = true;
    }

    /// <summary>
    /// Called without arguments for the first room, and by EnableNextRooms with the previous room's
    /// gate holders and walls for later rooms in a chain.
    /// </summary>
    public void Activate(GameObject[] gates = null, RetractableWall[] wallScripts = null)
    {
        // Setting triggered first stops a second contact or handoff from activating the room
        // twice.
        if (triggered) return;
        triggered = true;

        foreach (EnemyFactory eFac in enemyFactories)
        {
            // Drops tracked enemies whose last tile lies in a room stub named differently from
            // this Room. eCount steps back after RemoveAt because the next enemy shifts into the
            // freed slot: removing index 1 of [A,B,C] moves C to index 1, which is checked next.
            for(int eCount = 0; eCount < eFac.spawnedEnemies.Count; eCount++)
            {
                Enemy enemy = eFac.spawnedEnemies[eCount];
                if(roomScript.name != Level.tileGrid[enemy.lastTileRow, enemy.lastTileCol].roomStub.name)
                {
                    eFac.spawnedEnemies.RemoveAt(eCount);
                    eCount--;
                }
            }
            eFac.spawning = true;
        }

        // Handoff path: this room takes over the gates and walls already raised, so nothing is
        // built or toggled again.
        if (gates != null && wallScripts != null)
        {
            northGate = gates[0];
            southGate = gates[1];
            eastGate = gates[2];
            westGate = gates[3];
            retractableWalls = wallScripts;
        }
        else if(roomScript != null)
        {
            InstantiateWalls();
            ToggleGates(true);
            foreach (RetractableWall wall in retractableWalls)
            {
                // wallType is a flag set. A wall rises when all its directions are among the
                // Room's allowed connections, or when it is Everything or 0; a North|East wall
                // rises with North|East|South allowed but not with North alone.
                if ((wall.wallType & roomScript.AllowedConnections) == wall.wallType || wall.wallType == MapDirections.Everything || wall.wallType == 0)
                {
                    wall.Activate();
                }
            }
        }

        // The hazard room joins the list inherited from earlier rooms, so a final clear or a reset
        // can shut it down.
        if (hazardRoom != null)
        {
            hazardRoom.HazardTriggered();
            if (hazardRoomList == null)
            {
                hazardRoomList = new List<HazardRoom>();
            }
            hazardRoomList.Add(hazardRoom);
        }

        // Checkpoints, teleports, the enter event and the lock sound happen only for the first
        // room of a chain.
        if (order > 0) return;

        //if the players aren't in the same place, throw the followers to the triggering player
        foreach (Player p in GameController.activePlayers)
        {
            if(checkpointTrans != null)
            {
                p.lastCheckpoint = checkpointTrans.position;
                p.fall.preFallPos = checkpointTrans.position;
            }

            if (p.playerID != targetPlayerID)
            {
                p.RequestTeleportMoveToLocation(targetPlayer.transform.position);
            }
        }

        //fire event
        Player.OnSurvivalRoomEnter(checkpointTrans == null ? Vector3.zero: checkpointTrans.position);
        SoundManager.PlayAudio("RoomLock");
    }

    /// <summary>
    /// roomStatus true means cleared and false means failed. skipGateLogic leaves walls, gates,
    /// sounds and hazards alone, for rooms whose shared gates are still in use.
    /// </summary>
    public void Disable(bool roomStatus = true, bool skipGateLogic = false)
    {
        roomCleared = roomStatus;

        if (!skipGateLogic)
        {
            foreach (RetractableWall retractWall in retractableWalls)
            {
                //manually kicking out of animation
                retractWall.Disable(false);
            }
            ToggleGates(false);
            if (roomCleared)
            {
                StartCoroutine(PlayWinFX());
                if (onSurvivalRoomClearEventHandlers != null)
                {
                    onSurvivalRoomClearEventHandlers();
                } 
            }
            else
            {
                //play alarm
                SoundManager.PlayAudio("Rumble");
            }

            // The list is created only when a hazard room is triggered. A room without one has a
            // null list here, so the loop is skipped.
            if (hazardRoomList != null)
            foreach(HazardRoom hRoom in hazardRoomList)
            {
                if (hRoom != null)
                {
                    hRoom.ForceShutdown();
                }
            }
        }

        // The chest appears regardless of skipGateLogic, so any cleared room with
        // spawnTreasureChest set drops one while a player is alive.
        if (spawnTreasureChest && roomCleared && GameController.GetAlivePlayerCount() > 0)
        {
            var tChest = Globals.ChaosInst<TreasureChest>(TreasureChest.Prefab, transform.parent, transform.position);
            tChest.lootTableName = treasureChestLootID;
            tChest.preventElemental = true;
        }
    }

    public IEnumerator PlayWinFX()
    {
        //stall for time
        yield return Globals.waitForHalf;

        SoundManager.PlayAudio("RoomVictoryUnlock");
    }

    /// <summary>
    /// Break effects run before the holders switch off because PlayBreakEffect skips inactive
    /// holders; effects therefore only play for gates that were raised.
    /// </summary>
    public void ToggleGates(bool enable = true)
    {
        if (enable == false)
        {
            PlayBreakEffect(northGate);
            PlayBreakEffect(southGate);
            PlayBreakEffect(eastGate, false);
            PlayBreakEffect(westGate, false);
        }

        northGate.SetActive(enable);
        southGate.SetActive(enable);
        eastGate.SetActive(enable);
        westGate.SetActive(enable);
    }

    /// <summary>
    /// A horizontal unit gets three bursts of 4 particles spread along it; a vertical unit gets one
    /// burst at its position.
    /// </summary>
    private void PlayBreakEffect(GameObject gateObj, bool horizontal = true)
    {
        if(gateObj.activeSelf == false)
        {
            return;
        }

        foreach(Transform child in gateObj.transform)
        {
            if (horizontal)
            {
                PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(4, child.position, ParticleEffectOverrides.StartLifeTime0p75);
                PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(4, child.position + Vector3.right + Vector3.up, ParticleEffectOverrides.StartLifeTime0p75);
                PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(4, child.position + (Vector3.right * 2) + (Vector3.up * 1.25f), ParticleEffectOverrides.StartLifeTime0p75);
                continue;
            }

            PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(4, child.position, ParticleEffectOverrides.StartLifeTime0p75);
        }
    }

    public void Update()
    {
        //room not activated or room is clear
        if (!triggered || roomCleared) return;
        // When the stopwatch reports its interval has passed, it is restarted, so players are
        // polled about once per checkPlayerStatusInterval rather than every frame.
        if (ChaosStopwatch.Check(intervalStopwatchID))
        {
            intervalStopwatchID = ChaosStopwatch.Begin(checkPlayerStatusInterval);
            if (!CheckPlayers()) ResetSurvivalRooms();
        }

        if (CheckSpawners())
        {
            // Only the room with the highest order lowers the gates, e.g. room 2 of rooms 0, 1 and
            // 2; earlier ones clear quietly. Disable sets roomCleared, so the next Update returns
            // early and this runs once.
            bool skipGateLogic = order != survivalRooms.Length - 1;
            Disable(true, skipGateLogic);
            EnableNextRooms();
        }
    }

    /// <summary>
    /// The room whose order is one higher inherits the hazard list, gates and walls and is
    /// activated; after the last room no order matches and nothing happens.
    /// </summary>
    public void EnableNextRooms()
    {
        for (int srCount = 0; srCount < survivalRooms.Length; srCount++)
        {
            if (survivalRooms[srCount].order == (order + 1))
            {
                survivalRooms[srCount].hazardRoomList = this.hazardRoomList;
                survivalRooms[srCount].Activate(new GameObject[] { northGate, southGate, eastGate, westGate }, retractableWalls);
            }
        }
    }

    /// <summary>
    /// True while any player exists and is not in the Dead state; an empty player list counts as
    /// all dead.
    /// </summary>
    public bool CheckPlayers()
    {
        foreach (Player p in GameController.playerScripts)
        {
            if(p != null && p.currentStateName != "Dead")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every room in the chain is marked failed and untriggered and has its factories reset; only
    /// this, the active room, runs gate logic, so gates, walls and hazards come down once.
    /// </summary>
    void ResetSurvivalRooms()
    {
        foreach (SurvivalRoom sr in survivalRooms)
        {
            //manually setting it to false because it means it was a failure
            sr.Disable(false, sr != this);
            sr.triggered = false;
            foreach (EnemyFactory eFactory in sr.enemyFactories)
            {
                eFactory.ResetFactory();
            }
        }
    }

    /// <summary>
    /// True only when each factory reports all its enemies cleared; an empty array yields true.
    /// </summary>
    public bool CheckSpawners()
    {
        foreach (EnemyFactory eFac in enemyFactories)
        {
            if (!eFac.AllEnemiesCleared())
            {
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// Matches a collider against an optional name, tag and layer; an empty string or a layer of -1
/// skips that test.
/// </summary>
public class TriggerEvent
{
    public string targetName;
    public string targetTag;
    public string targetLayerName;
    private int targetLayer = -1;

    public TriggerEvent(string newTargetName = "", string newTargetTag = "", string newTargetLayer = "")
    {
        targetName = newTargetName;
        targetTag = newTargetTag;
        targetLayerName = newTargetLayer;

        // LayerMask.NameToLayer returns -1 for an unknown name, which also turns the layer test
        // off.
        if(targetLayerName != string.Empty)
            targetLayer = LayerMask.NameToLayer(targetLayerName);
    }

    public bool CheckCollision(Collider2D col)
    {
        if (col == null) return false;
        if (targetName != string.Empty && col.gameObject.name != targetName) return false;
        if (targetTag != string.Empty && !col.CompareTag(targetTag)) return false;
        if (targetLayer != -1 && col.gameObject.layer != targetLayer) return false;
        return true;
    }
}
