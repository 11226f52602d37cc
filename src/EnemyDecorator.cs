/*
 * Fills procedurally generated rooms with enemies by spending a per-room point budget derived from
 * the room's floor area. On first use, the decorator builds a value table, core, survival and adds
 * group templates, and an elemental substitution map. It then drops any group whose enemies do not
 * match the level's element. For each room, Decorate picks either a survival or a core decoration
 * shape and one of its groups, then tops it up with single-enemy adds while budget remains. It
 * places the shape on the tile grid and either spawns enemies directly or builds SurvivalRoom and
 * EnemyFactory objects that spawn them later. Several lists and the weighted randomizer are
 * instance fields reused between calls, so each step relies on the one before it having filled
 * them.
 */
using Chaos;
using Chaos.ListExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps per-room state in fields (budget, chosen positions, candidate decorations), so Decorate
/// must run to completion for one room before the next room starts.
/// </summary>
public class EnemyDecorator : Decorator {
    /// <summary>
    /// When true, every replaceable enemy in the core and survival templates is swapped for an
    /// elemental variant instead of only 55% of them. It is read once, during initialization.
    /// </summary>
    public static bool useRandomElementalEnemies = false;
    /// <summary>
    /// Floor tiles are multiplied by this to get the room budget. It starts at the solo ratio and
    /// is re-chosen from the co-op flag each time the value table is rebuilt.
    /// </summary>
    private float calcSizeValueRatio = roomSizeValueRatio;
    /// <summary>
    /// Added to factory positions in survival rooms. Its x and y also serve as the lower and upper
    /// margins for random positions in SpawnEnemies and as the fallback centre offset for
    /// one-tile-wide shapes.
    /// </summary>
    private Vector2 spawnOffset = new Vector2(0.5f, -0.5f);
    /// <summary>
    /// Rows are inset by x and columns by y when searching for placement positions, so no
    /// decoration origin lands within 4 rows or 2 columns of the grid edge.
    /// </summary>
    private IntVec2 roomPadding = new IntVec2(4, 2);

    /// <summary>
    /// Static and shared by every EnemyDecorator and by EnemyGroup.GroupValue; the constructor
    /// replaces it, so the most recently constructed decorator's table is the one all groups read.
    /// Any enemy placed in a group must have an entry here, or GroupValue throws on the missing
    /// key.
    /// </summary>
    private static Dictionary<Enemy.EName, float> enemyValuesDict;
    /// <summary>
    /// Template groups keyed by the decoration shape they fit; Decorate copies a template before
    /// extending it, so these lists only change during initialization and cleaning.
    /// </summary>
    protected Dictionary<EnemyDecoration, List<EnemyGroup>> enemyAddsGroupDict;
    protected Dictionary<EnemyDecoration, List<EnemyGroup>> enemyCoreGroupDict;
    protected Dictionary<EnemyDecoration, List<EnemyGroup>> enemySurvGroupDict;

    /// <summary>
    /// Maps a base enemy to the variants it may be swapped for, rebuilt by LoadElementalEnemies for
    /// the current level element.
    /// </summary>
    protected Dictionary<Enemy.EName, List<Enemy.EName>> eeDict;

    // Constants
    private const int maxAttempts = 4;
    /// <summary>
    /// Weight for an add is this minus its value, so cheaper adds are picked more often: Blob (.5)
    /// gets 4, Knight (2) gets 3, Rogue (4) gets 1, and anything worth 5 gets 0.
    /// </summary>
    private const float maxSingleAddValue = 5f;

    /// <summary>
    /// Chance per room that Decorate draws from the survival templates instead of the core ones.
    /// </summary>
    private const float survivalRoomChance = .35f;
    /// <summary>
    /// Besides the chest roll, this value is also the left/right spread factor for two-enemy centre
    /// formations and the factory respawn interval in double-enemy mode.
    /// </summary>
    private const float survivalRoomChestChance = .25f;
    /// <summary>
    /// Budget per floor tile in solo play: a room with 100 floor tiles may hold 8 points of
    /// enemies.
    /// </summary>
    private const float roomSizeValueRatio = .08f;
    /// <summary>
    /// Co-op budget per floor tile: the same 100-tile room allows 12.5 points.
    /// </summary>
    private const float coopSizeValueRatio = .125f;
    private const int decoratorRulePadding = 2;

    /// <summary>
    /// Scales every group value as it is added to currentEnemyValue; at 1 the budget counts raw
    /// table values.
    /// </summary>
    private const float enemyValueMultiplier = 1;

    /// <summary>
    /// Per-slot chance that a replaceable enemy in a core or survival template becomes an elemental
    /// variant when the random flag is off.
    /// </summary>
    private const float elementalReplacementChance = .55f;

    // Vars
    protected bool initialize;
    /// <summary>
    /// Decorations that fit the current grid, refilled by PopulateAvailableDecoList;
    /// GetValidPosition removes a decoration here when it finds no padded spot, which can end the
    /// adds loop early.
    /// </summary>
    protected List<EnemyDecoration> availableDecorationsList;
    /// <summary>
    /// One shared list reused by every position search; GetValidPositionList clears and returns
    /// this same instance, so a caller's reference is emptied by the next search.
    /// </summary>
    protected List<IntVec2> validPositions;
    /// <summary>
    /// World positions already used in the current room, cleared at the start of each Decorate, so
    /// spacing checks span all groups spawned into one room.
    /// </summary>
    protected List<Vector2> currentEnemyPositions;
    /// <summary>
    /// Budget for the room being decorated, set by GetRoomValue.
    /// </summary>
    protected float roomEnemyValue;
    /// <summary>
    /// Points already spent in the room; the set group is counted first, then each add.
    /// </summary>
    protected float currentEnemyValue;
    /// <summary>
    /// Int Random.Range excludes its upper bound, so survival rooms get 1 to 4 adds in co-op and 0
    /// to 2 otherwise.
    /// </summary>
    private int AddCountRange => GameController.coopOn ? UnityEngine.Random.Range(1, 5) : UnityEngine.Random.Range(0, 3);
    /// <summary>
    /// Shared between PopulateAvailableDecoList, which fills it, and Decorate, which draws from it;
    /// items are WeightedItem&lt;EnemyDecoration&gt; in normal mode and
    /// WeightedItem&lt;EnemyGroup&gt; in adds mode, and the cast at the draw must match.
    /// </summary>
    private WeightedRandomizer wRandomizer;

    public EnemyDecorator() {
        // Resets the static value table for all instances; it stays empty until
        // InitializeDecorator runs.
        enemyValuesDict = new Dictionary<Enemy.EName, float>();

        enemyAddsGroupDict = new Dictionary<EnemyDecoration, List<EnemyGroup>>();
        enemyCoreGroupDict = new Dictionary<EnemyDecoration, List<EnemyGroup>>();
        enemySurvGroupDict = new Dictionary<EnemyDecoration, List<EnemyGroup>>();

        availableDecorationsList = new List<EnemyDecoration>();
        validPositions = new List<IntVec2>();
        currentEnemyPositions = new List<Vector2>();

        wRandomizer = new WeightedRandomizer();

        // Defers building templates to the first Decorate call so they can read the level element
        // and co-op flag at that moment.
        initialize = true;
    }

    public override void InitDecorations() { }

    /// <summary>
    /// Order matters: values are needed by cleaning, the group lists must exist before elemental
    /// substitution edits them, and cleaning must run last so substituted enemies are checked too.
    /// Clearing the flag makes this run once per instance.
    /// </summary>
    public virtual void InitializeDecorator() {
        InitEnemyValuesDict();
        InitEnemyGroupDict();
        CleanAllEnemyGroupDicts();
        initialize = false;
    }

    public virtual void InitEnemyValuesDict() {
        // Chosen here rather than at construction, so a co-op change takes effect only when the
        // table is rebuilt.
        calcSizeValueRatio = GameController.coopOn ? coopSizeValueRatio : roomSizeValueRatio;
        enemyValuesDict.Clear();
        enemyValuesDict[Enemy.EName.Blob] = .5f;
        enemyValuesDict[Enemy.EName.BlobSpitter] = .75f;
        enemyValuesDict[Enemy.EName.BlobRoller] = .75f;
        enemyValuesDict[Enemy.EName.Ghoul] = 1;
        enemyValuesDict[Enemy.EName.GhoulLarge] = 4;
        enemyValuesDict[Enemy.EName.EnemyTurret] = 2f;
        enemyValuesDict[Enemy.EName.OrbChargeFamiliar] = 2f;
        enemyValuesDict[Enemy.EName.OrbRevolveFamiliar] = 2f;
        enemyValuesDict[Enemy.EName.OrbShootFamiliar] = 2f;
        enemyValuesDict[Enemy.EName.Coffin] = 4f;
        enemyValuesDict[Enemy.EName.MovingStatue] = 4f;
        enemyValuesDict[Enemy.EName.Archer] = 3;
        enemyValuesDict[Enemy.EName.Knight] = 2;
        enemyValuesDict[Enemy.EName.SkeletonMage] = 3;
        enemyValuesDict[Enemy.EName.Rogue] = 4;
        enemyValuesDict[Enemy.EName.Lancer] = 2.5f;
        enemyValuesDict[Enemy.EName.Summoner] = 4f;

        enemyValuesDict[Enemy.EName.FrostKnight] = 4f;
        enemyValuesDict[Enemy.EName.FrostMage] = 4f;
        enemyValuesDict[Enemy.EName.FrostRogue] = 4f;
        enemyValuesDict[Enemy.EName.FrostArcher] = 4f;
        enemyValuesDict[Enemy.EName.FrostLancer] = 4f;
        enemyValuesDict[Enemy.EName.FrostSummoner] = 4f;
        enemyValuesDict[Enemy.EName.EarthKnight] = 4f;
        enemyValuesDict[Enemy.EName.EarthMage] = 4f;
        enemyValuesDict[Enemy.EName.EarthRogue] = 4f;
        enemyValuesDict[Enemy.EName.EarthArcher] = 4f;
        enemyValuesDict[Enemy.EName.EarthLancer] = 4f;
        enemyValuesDict[Enemy.EName.EarthSummoner] = 4f;
        enemyValuesDict[Enemy.EName.FlameKnight] = 4f;
        enemyValuesDict[Enemy.EName.FlameMage] = 4f;
        enemyValuesDict[Enemy.EName.FlameRogue] = 4f;
        enemyValuesDict[Enemy.EName.FlameArcher] = 4f;
        enemyValuesDict[Enemy.EName.FlameLancer] = 4f;
        enemyValuesDict[Enemy.EName.FlameSummoner] = 4f;
        enemyValuesDict[Enemy.EName.WindKnight] = 4f;
        enemyValuesDict[Enemy.EName.WindMage] = 4f;
        enemyValuesDict[Enemy.EName.WindRogue] = 4f;
        enemyValuesDict[Enemy.EName.WindArcher] = 4f;
        enemyValuesDict[Enemy.EName.WindLancer] = 4f;
        enemyValuesDict[Enemy.EName.WindSummoner] = 4f;
        enemyValuesDict[Enemy.EName.ThunderKnight] = 4f;
        enemyValuesDict[Enemy.EName.ThunderMage] = 4f;
        enemyValuesDict[Enemy.EName.ThunderRogue] = 4f;
        enemyValuesDict[Enemy.EName.ThunderArcher] = 4f;
        enemyValuesDict[Enemy.EName.ThunderLancer] = 4f;
        enemyValuesDict[Enemy.EName.ThunderSummoner] = 4f;
        enemyValuesDict[Enemy.EName.FrostZoneEnemy] = 1f;
        enemyValuesDict[Enemy.EName.EarthZoneEnemy] = 1f;
        enemyValuesDict[Enemy.EName.FlameZoneEnemy] = 1f;
        enemyValuesDict[Enemy.EName.WindZoneEnemy] = 1f;
        enemyValuesDict[Enemy.EName.ThunderZoneEnemy] = 1f;
    }

    /// <summary>
    /// Builds the template lists. Each EnemyGroup here is (centre count, adds allowed, survival
    /// flag) followed by its enemies; all Core8x8 templates forbid adds, and the first five Surv4x4
    /// entries carry a false survival flag, so PlaceEnemyGroup spawns them directly instead of
    /// through SpawnSurvivalRoom.
    /// </summary>
    public virtual void InitEnemyGroupDict() {
        // Adds Group
        // Easy: Blob, Ghoul, Knight, Lancer, Rogue, Archer, SkeletonMage, Summoner
        enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1] = new List<EnemyGroup>() {
            new EnemyGroup(Enemy.EName.Blob, 0, true, false),
            new EnemyGroup(Enemy.EName.Ghoul, 0, true, false),
            new EnemyGroup(Enemy.EName.Knight, 0, true, false),
            new EnemyGroup(Enemy.EName.Lancer, 0, true, false),
            new EnemyGroup(Enemy.EName.Rogue, 0, true, false),
            new EnemyGroup(Enemy.EName.Archer, 0, true, false),
            new EnemyGroup(Enemy.EName.SkeletonMage, 0, true, false),
            new EnemyGroup(Enemy.EName.Summoner, 0, true, false)
        };

        // Core Groups
        // Core 4x4: Easy
        // Core 6x6: Good Mix, 3 x Single Room, 2 x Multi Room(Inner Circle), 3x Multi Room
        // Core 8x8: 6 Multi Room Groups
        enemyCoreGroupDict[EnemyCoreDecoration.Core4x4] = new List<EnemyGroup>();
        // Each assignment replaces the list, so calling this again discards earlier templates
        // instead of appending duplicates.
        enemyCoreGroupDict[EnemyCoreDecoration.Core6x6] = new List<EnemyGroup>();
        enemyCoreGroupDict[EnemyCoreDecoration.Core8x8] = new List<EnemyGroup>();

        // Survival Room Dict
        // Surv 4x4
        // Surv 6x6
        // Surv 8x8
        enemySurvGroupDict[EnemySurvivalDecoration.Surv4x4] = new List<EnemyGroup>();
        enemySurvGroupDict[EnemySurvivalDecoration.Surv6x6] = new List<EnemyGroup>();
        enemySurvGroupDict[EnemySurvivalDecoration.Surv8x8] = new List<EnemyGroup>();

        List<EnemyGroup> entryList;

        // entryList is the dictionary's own list, so AddRange below fills the template in place.
        entryList = enemyCoreGroupDict[EnemyCoreDecoration.Core4x4];
        // Easy
        entryList.AddRange(new List<EnemyGroup>() {
            new EnemyGroup(1, true, false).Add(Enemy.EName.GhoulLarge, false),
            new EnemyGroup(1, true, false).Add(Enemy.EName.Coffin, false),
            new EnemyGroup(1, true, false).Add(Enemy.EName.MovingStatue, false),
            new EnemyGroup(1, true, false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.Knight }, false),
            new EnemyGroup(1, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Rogue }, false),
            new EnemyGroup(1, true, false).Add(new List<Enemy.EName>(){Enemy.EName.EnemyTurret, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(1, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(2, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Knight, Enemy.EName.Rogue }, false),
            new EnemyGroup(2, true, false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage,Enemy.EName.SkeletonMage }, false),
            new EnemyGroup(2, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Archer,Enemy.EName.Archer }, false),
            new EnemyGroup(2, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Lancer }, false),
            new EnemyGroup(2, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Rogue, Enemy.EName.Rogue }, false),
            new EnemyGroup(4, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob }, false),
            new EnemyGroup(3, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul }, false),
            new EnemyGroup(3, true, false).Add(new List<Enemy.EName>(){Enemy.EName.Knight,Enemy.EName.Knight,Enemy.EName.Knight }, false)
        });

        entryList = enemyCoreGroupDict[EnemyCoreDecoration.Core6x6];
        entryList.AddRange(new List<EnemyGroup>() {
            // => 3 x Single Room
            new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.GhoulLarge, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
            new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
            new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Knight, Enemy.EName.Knight}, false),
            // => 2 x Multi Room(Inner Circle)
            new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Lancer, Enemy.EName.Knight, Enemy.EName.Knight}, false),
            new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Rogue, Enemy.EName.Knight, Enemy.EName.Knight}, false),
            new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.Knight, Enemy.EName.Knight}, false),
            new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Coffin,Enemy.EName.Coffin }, false),
            new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Lancer,Enemy.EName.Lancer }, false),
            new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Coffin,Enemy.EName.Lancer }, false),
            new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Rogue, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage,Enemy.EName.SkeletonMage, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Knight,Enemy.EName.Knight,Enemy.EName.Knight, Enemy.EName.Ghoul,Enemy.EName.Ghoul }, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Coffin,Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage }, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.MovingStatue, Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret }, false),
            // Same
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.EnemyTurret,Enemy.EName.EnemyTurret,Enemy.EName.EnemyTurret }, false),

        });

        entryList = enemyCoreGroupDict[EnemyCoreDecoration.Core8x8];
        // The centre count of 4 in the last entry puts all four enemies in the circle formation of
        // SpawnEnemies.
        entryList.AddRange(new List<EnemyGroup>() {
            new EnemyGroup(1,false,false).Add(new List<Enemy.EName>(){Enemy.EName.MovingStatue, Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(1,false,false).Add(new List<Enemy.EName>(){Enemy.EName.MovingStatue, Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(2,false,false).Add(new List<Enemy.EName>(){Enemy.EName.GhoulLarge,Enemy.EName.GhoulLarge, Enemy.EName.Ghoul, Enemy.EName.Ghoul,Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false),
            new EnemyGroup(2,false,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Archer, Enemy.EName.Knight,Enemy.EName.Knight }, false),
            new EnemyGroup(2,false,false).Add(new List<Enemy.EName>(){Enemy.EName.Summoner,Enemy.EName.Summoner }, false),
            new EnemyGroup(2,false,false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage,Enemy.EName.SkeletonMage, Enemy.EName.Knight, Enemy.EName.Knight }, false),

            // 3 Variations
            new EnemyGroup(3,false,false).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,false,false).Add(new List<Enemy.EName>(){Enemy.EName.Summoner, Enemy.EName.Coffin, Enemy.EName.Coffin}, false),
            new EnemyGroup(3,false,false).Add(new List<Enemy.EName>(){Enemy.EName.Lancer, Enemy.EName.Coffin, Enemy.EName.Coffin}, false),

            new EnemyGroup(4,false,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.SkeletonMage, Enemy.EName.Knight, Enemy.EName.Rogue }, false)
        });

        // Survival Room Groups
        // Surv 4x4
        // Surv 6x6
        // Surv 8x8
        entryList = enemySurvGroupDict[EnemySurvivalDecoration.Surv4x4];
        // With all lists as built, and before cleaning, Surv4x4 has 15 templates, Surv6x6 10 and
        // Surv8x8 5; these counts become the shape weights in PopulateAvailableDecoList.
        entryList.AddRange(new List<EnemyGroup>() {
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Knight, Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Lancer, Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Rogue, Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(4,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Blob,Enemy.EName.Blob,Enemy.EName.Blob,Enemy.EName.Blob,}, false),
            new EnemyGroup(4,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Blob,Enemy.EName.Blob,Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(2,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Knight,Enemy.EName.Knight,}, false),
            new EnemyGroup(2,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Lancer,Enemy.EName.Lancer}, false),
            new EnemyGroup(2,true,true).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage,Enemy.EName.SkeletonMage}, false),
            new EnemyGroup(2,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Archer,Enemy.EName.Archer}, false),
            new EnemyGroup(2,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Rogue,Enemy.EName.Rogue}, false),
            new EnemyGroup(3,true,true).Add(new List<Enemy.EName>(){Enemy.EName.Summoner,Enemy.EName.Ghoul,Enemy.EName.Ghoul}, false),
            new EnemyGroup(3,true,true).Add(new List<Enemy.EName>(){Enemy.EName.GhoulLarge, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
        });
        
        // A centre count of 5 exceeds EnemyGroup.maxCenterEnemies; SpawnSurvivalRoom uses it
        // unclamped as the sub-room size, so the 9-enemy last entry opens sub-rooms at enemies 0
        // and 5.
        entryList = enemySurvGroupDict[EnemySurvivalDecoration.Surv6x6];
        entryList.AddRange(new List<EnemyGroup>() {
            // Single Groups
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.EnemyTurret,Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Archer }, false),
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul, Enemy.EName.Rogue, Enemy.EName.Rogue }, false),
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Rogue, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Lancer }, false),
            new EnemyGroup(4, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Knight }, false),
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul,Enemy.EName.Ghoul,Enemy.EName.GhoulLarge, Enemy.EName.GhoulLarge, Enemy.EName.GhoulLarge }, false),
            new EnemyGroup(2, false, true).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Summoner, Enemy.EName.Summoner }, false),
            new EnemyGroup(2, false, true).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Archer, Enemy.EName.Archer }, false),
            new EnemyGroup(4, false, true).Add(new List<Enemy.EName>(){ Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Archer }, false),
            new EnemyGroup(3, true, true).Add(new List<Enemy.EName>(){Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Summoner, Enemy.EName.Knight, Enemy.EName.Knight }, false),
            new EnemyGroup(5, true, true).Add(new List<Enemy.EName>(){Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Coffin, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false)
        });

        entryList = enemySurvGroupDict[EnemySurvivalDecoration.Surv8x8];
        entryList.AddRange(new List<EnemyGroup>() {
            // Single Groups
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.EnemyTurret, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.SkeletonMage, Enemy.EName.Rogue, Enemy.EName.Rogue, Enemy.EName.Archer }, false),
            new EnemyGroup(2, false, true).Add(new List<Enemy.EName>(){Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret, Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Summoner, Enemy.EName.Summoner }, false),
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Lancer, Enemy.EName.Lancer }, false),
            new EnemyGroup(3, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Knight, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.GhoulLarge, Enemy.EName.Coffin, Enemy.EName.Coffin, Enemy.EName.MovingStatue, Enemy.EName.GhoulLarge, Enemy.EName.GhoulLarge }, false),
            new EnemyGroup(4, false, true).Add(new List<Enemy.EName>(){Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Coffin, Enemy.EName.Coffin, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Lancer, Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul }, false)
        });


        // Must run after the lists above exist, because it rewrites their enemies and appends to
        // the adds list.
        LoadElementalEnemies();
    }

    /// <summary>
    /// Edits template enemy lists in place through EnemyList, so substitutions persist for the
    /// whole life of this decorator; every room it decorates sees the same rolls. Each slot rolls
    /// independently, so a Knight, Knight pair may end as one variant and one plain Knight.
    /// </summary>
    public void UpdateEnemyDictWithElements(Dictionary<EnemyDecoration, List<EnemyGroup>> givenGroupDict) {
        List<Enemy.EName> entryList;
        int listCount = 0;
        foreach (var entries in givenGroupDict.Values) {
            foreach (EnemyGroup entry in entries) {
                entryList = entry.EnemyList;
                listCount = entryList.Count;
                for (int i = 0; i < listCount; i++) {
                    if (eeDict.ContainsKey(entryList[i])) {
                        // Short-circuit: with the global flag set, no random value is drawn and
                        // every mapped slot is replaced.
                        if(useRandomElementalEnemies || UnityEngine.Random.value < elementalReplacementChance) {
                            entryList[i] = GetRandomFromEEDict(entryList[i]);
                        }                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Falls back to Ghoul for an unmapped key; otherwise picks uniformly, since int
    /// Random.Range(0, Count) yields every index from 0 to Count-1.
    /// </summary>
    private Enemy.EName GetRandomFromEEDict(Enemy.EName key) {
        if (!eeDict.ContainsKey(key)){
            return Enemy.EName.Ghoul;
        }
        return eeDict[key][UnityEngine.Random.Range(0, eeDict[key].Count)];
    }

    /// <summary>
    /// Builds the substitution map for Level.element, then applies it to core and survival
    /// templates and adds every possible replacement as a single-enemy add. Element types not
    /// listed in the switch get only the Blob and BlobSpitter mappings below.
    /// </summary>
    public void LoadElementalEnemies() {
        eeDict = new Dictionary<Enemy.EName, List<Enemy.EName>>();
        switch (Level.element) {
            case ElementType.Water:
                eeDict[Enemy.EName.Knight] = new() { Enemy.EName.FrostKnight };
                eeDict[Enemy.EName.SkeletonMage] = new() { Enemy.EName.FrostMage };
                eeDict[Enemy.EName.Rogue] = new() { Enemy.EName.FrostRogue };
                eeDict[Enemy.EName.Archer] = new() { Enemy.EName.FrostArcher };
                eeDict[Enemy.EName.Lancer] = new() { Enemy.EName.FrostLancer };
                eeDict[Enemy.EName.Summoner] = new() { Enemy.EName.FrostSummoner };
                enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(Enemy.EName.FrostZoneEnemy, 0, true, false));
                break;
            case ElementType.Earth:
                eeDict[Enemy.EName.Knight] = new() { Enemy.EName.EarthKnight };
                eeDict[Enemy.EName.SkeletonMage] = new() { Enemy.EName.EarthMage };
                eeDict[Enemy.EName.Rogue] = new() { Enemy.EName.EarthRogue };
                eeDict[Enemy.EName.Archer] = new() { Enemy.EName.EarthArcher };
                eeDict[Enemy.EName.Lancer] = new() { Enemy.EName.EarthLancer };
                eeDict[Enemy.EName.Summoner] = new() { Enemy.EName.EarthSummoner };
                enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(Enemy.EName.EarthZoneEnemy, 0, true, false));
                break;
            case ElementType.Fire:
                eeDict[Enemy.EName.Knight] = new() { Enemy.EName.FlameKnight };
                eeDict[Enemy.EName.SkeletonMage] = new() { Enemy.EName.FlameMage };
                eeDict[Enemy.EName.Rogue] = new() { Enemy.EName.FlameRogue };
                eeDict[Enemy.EName.Archer] = new() { Enemy.EName.FlameArcher };
                eeDict[Enemy.EName.Lancer] = new() { Enemy.EName.FlameLancer };
                eeDict[Enemy.EName.Summoner] = new() { Enemy.EName.FlameSummoner };
                enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(Enemy.EName.FlameZoneEnemy, 0, true, false));
                break;
            case ElementType.Air:
                eeDict[Enemy.EName.Knight] = new() { Enemy.EName.WindKnight };
                eeDict[Enemy.EName.SkeletonMage] = new() { Enemy.EName.WindMage };
                eeDict[Enemy.EName.Rogue] = new() { Enemy.EName.WindRogue };
                eeDict[Enemy.EName.Archer] = new() { Enemy.EName.WindArcher };
                eeDict[Enemy.EName.Lancer] = new() { Enemy.EName.WindLancer };
                eeDict[Enemy.EName.Summoner] = new() { Enemy.EName.WindSummoner };
                enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(Enemy.EName.WindZoneEnemy, 0, true, false));
                break;
            case ElementType.Lightning:
                eeDict[Enemy.EName.Knight] = new() { Enemy.EName.ThunderKnight };
                eeDict[Enemy.EName.SkeletonMage] = new() { Enemy.EName.ThunderMage };
                eeDict[Enemy.EName.Rogue] = new() { Enemy.EName.ThunderRogue };
                eeDict[Enemy.EName.Archer] = new() { Enemy.EName.ThunderArcher };
                eeDict[Enemy.EName.Lancer] = new() { Enemy.EName.ThunderLancer };
                eeDict[Enemy.EName.Summoner] = new() { Enemy.EName.ThunderSummoner };
                enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(Enemy.EName.ThunderZoneEnemy, 0, true, false));
                break;
        }

        // Applies whatever the level element is; BlobSpitter maps to itself among its options, so
        // a substitution can leave it unchanged. Zone enemies of other elements are dropped later
        // by CleanAllEnemyGroupDicts if their prefab element does not match.
        eeDict[Enemy.EName.BlobSpitter] = new() { Enemy.EName.BlobSpitter, Enemy.EName.BlobRoller, Enemy.EName.FrostZoneEnemy, Enemy.EName.EarthZoneEnemy, Enemy.EName.FlameZoneEnemy, Enemy.EName.WindZoneEnemy, Enemy.EName.ThunderZoneEnemy };
        eeDict[Enemy.EName.Blob] = new() { Enemy.EName.FrostZoneEnemy, Enemy.EName.EarthZoneEnemy, Enemy.EName.FlameZoneEnemy, Enemy.EName.WindZoneEnemy, Enemy.EName.ThunderZoneEnemy };

        // The adds dictionary is not passed here; adds get their variants from the loop below
        // instead.
        UpdateEnemyDictWithElements(enemyCoreGroupDict);
        UpdateEnemyDictWithElements(enemySurvGroupDict);
        // Every value list is walked, so the level's own zone enemy, already added by the switch,
        // is added again through the Blob and BlobSpitter lists and ends up as more than one
        // separate weighted entry in Adds1x1.
        foreach (var v in eeDict.Values) {
            foreach (var e in v) {
                enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(e, 0, true, false));
            }
        }
    }

    /// <summary>
    /// Builds the allowed set from every valued enemy whose prefab element is the level's or
    /// Neutral, then strips any template group that uses something else. An enemy missing from the
    /// value table is never allowed.
    /// </summary>
    public virtual void CleanAllEnemyGroupDicts() {
        Enemy enemyCheck;
        List<Enemy.EName> allowedList = enemyValuesDict.Keys.ToList();
        // Walks backward so RemoveAt does not shift entries that are still to be checked.
        for (int i = allowedList.Count - 1; i >= 0; i--) {
            // Looks up the prefab by the enum's name; every valued enemy must have a prefab
            // registered under that exact string, or the lookup fails.
            enemyCheck = Enemy.EnemyPrefabObjects[allowedList[i].ToString()].GetComponent<Enemy>();
            if (enemyCheck.element != Level.element && enemyCheck.element != ElementType.Neutral) {
                allowedList.RemoveAt(i);
            }
        }
        CleanEnemyGroupDict(allowedList, enemyAddsGroupDict);
        CleanEnemyGroupDict(allowedList, enemyCoreGroupDict);
        CleanEnemyGroupDict(allowedList, enemySurvGroupDict);
    }

    /// <summary>
    /// Collects doomed (decoration, group) pairs first and removes them afterwards, because the
    /// inner loop caches the list count and would skip or overrun entries if it removed in place.
    /// </summary>
    public virtual void CleanEnemyGroupDict(List<Enemy.EName> allowedList, Dictionary<EnemyDecoration, List<EnemyGroup>> givenDict) {
        List<Tuple<EnemyDecoration, EnemyGroup>> deleteList = new List<Tuple<EnemyDecoration, EnemyGroup>>();
        int listCount;
        foreach (var entries in givenDict) {           
            listCount = entries.Value.Count;
            for (int i = 0; i < listCount; i++) {
                // A group is dropped if even one of its enemies is outside the allowed list; an
                // empty group always passes.
                if (!entries.Value[i].IsAllowed(allowedList)) {
                    deleteList.Add(new Tuple<EnemyDecoration, EnemyGroup>(entries.Key, entries.Value[i]));
                }
            }
        }
        listCount = deleteList.Count;
        for (int i = 0; i < listCount; i++) {
            givenDict[deleteList[i].First].Remove(deleteList[i].Second);
        }
        deleteList.Clear();
    }

    /// <summary>
    /// Refills availableDecorationsList with shapes that have templates and fit somewhere, and
    /// loads wRandomizer. Returns false when nothing fits, leaving the randomizer as it was. In
    /// normal mode each shape is weighted by its template count; in adds mode the individual groups
    /// of the first available shape are weighted instead.
    /// </summary>
    public virtual bool PopulateAvailableDecoList(Dictionary<EnemyDecoration, List<EnemyGroup>> givenDict, TileGrid givenTileGrid, bool isAdd = false) {
        availableDecorationsList.Clear();
        List<EnemyDecoration> decoList = givenDict.Keys.ToList();
        for (int i = decoList.Count, d = 0; d < i; d++) {
            // Shapes whose templates were all cleaned away are skipped even if they would fit.
            if (givenDict[decoList[d]].Count == 0) continue;
            if (DecoIsAvailable(decoList[d], givenTileGrid)) {
                availableDecorationsList.Add(decoList[d]);
            }
        }
        if (availableDecorationsList.Count == 0) return false;

        wRandomizer.Clear();
        if (!isAdd) {
            EnemyDecoration deco;
            for (int i = 0; i < availableDecorationsList.Count; i++) {
                deco = availableDecorationsList[i];
                wRandomizer.Add(new WeightedItem<EnemyDecoration>(deco, givenDict[deco].Count));
            }
        } else {
            // Only the first available shape's groups are used; enemyAddsGroupDict only ever gets
            // the Adds1x1 key here, so this is the Adds1x1 list whenever that shape fits.
            foreach (EnemyGroup weightedDeco in givenDict[availableDecorationsList[0]]) {
                // The cast truncates: Lancer (2.5) gives |5 - 2.5| = 2.5, stored as weight 2.
                wRandomizer.Add(new WeightedItem<EnemyGroup>(weightedDeco, (int)Mathf.Abs(maxSingleAddValue - weightedDeco.GroupValue)));
            }
        }

        return true;
    }

    /// <summary>
    /// Scans every cell with no edge padding, so a shape can count as available here yet have no
    /// padded spot in GetValidPositionList.
    /// </summary>
    public virtual bool DecoIsAvailable(EnemyDecoration givenDeco, TileGrid givenTileGrid) {
        int boardRows = givenTileGrid.RowCount;
        int boardCols = givenTileGrid.ColCount;

        for (int r = 0; r < boardRows; r++) {
            for (int c = 0; c < boardCols; c++) {
                if (givenDeco.CanPlace(givenTileGrid, r, c)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Decoration shapes are shared static instances, so their spawn positions from the previous
    /// room are wiped before each room.
    /// </summary>
    public virtual void ClearSpawnPositions() {
        EnemyAddsDecoration.Adds1x1.spawnPositions.Clear();
        EnemyAddsDecoration.Adds4x4.spawnPositions.Clear();

        EnemyCoreDecoration.Core4x4.spawnPositions.Clear();
        EnemyCoreDecoration.Core6x6.spawnPositions.Clear();
        EnemyCoreDecoration.Core8x8.spawnPositions.Clear();

        EnemySurvivalDecoration.EnemyPlaceDeco.spawnPositions.Clear();
        EnemySurvivalDecoration.Surv4x4.spawnPositions.Clear();
        EnemySurvivalDecoration.Surv6x6.spawnPositions.Clear();
        EnemySurvivalDecoration.Surv8x8.spawnPositions.Clear();
    }

    /// <summary>
    /// Only rooms flagged for random enemies, or of FloorPlan type, are decorated; each pair's
    /// section is passed as the tile grid.
    /// </summary>
    public virtual void DecorateTupleList(List<Tuple<TileGridSection, Room>> givenList) {
        for (int i = givenList.Count, t = 0; t < i; t++) {
            if (givenList[t].Second.randomEnemies || givenList[t].Second.type == RoomType.FloorPlan) Decorate(givenList[t].First, givenList[t].Second);
        }
    }

    /// <summary>
    /// Per room: derive the budget, optionally pick a set shape and template, spend leftover budget
    /// on adds, and place the result. A set group carries its adds inside itself; without a set
    /// group, the adds form their own group on the Adds4x4 shape.
    /// </summary>
    public virtual void Decorate(TileGrid tileGrid, Room room) {
        ClearSpawnPositions();
        currentEnemyPositions.Clear();

        // Lazy one-time setup, after spawn positions are cleared and before the budget is
        // computed, so the size ratio is already chosen.
        if (initialize) InitializeDecorator();

        int xPad = roomPadding.x;
        int yPad = roomPadding.y;

        roomEnemyValue = GetRoomValue(tileGrid);
        currentEnemyValue = 0;

        Dictionary<EnemyDecoration, List<EnemyGroup>> setGroupDict = null;
        EnemyDecoration setDeco = null;
        EnemyGroup setGroup = null;

        EnemyGroup addGroup = null;

        bool foundSetDeco = false;
        bool canHaveAdds = true;
        int addGroupCount = 0;
        // Rolled per room; for example, a roll of .2 selects the survival templates.
        bool survivalRoom = UnityEngine.Random.value < survivalRoomChance ;


        setGroupDict = survivalRoom ? enemySurvGroupDict : enemyCoreGroupDict;
        // If no shape fits, foundSetDeco stays false and canHaveAdds stays true, so the room falls
        // back to adds only.
        if (PopulateAvailableDecoList(setGroupDict, tileGrid)) {
            setDeco = ((WeightedItem<EnemyDecoration>)wRandomizer.GetRandomItem()).item;
            // Copies the template, so adds appended below never grow the shared template list.
            setGroup = new EnemyGroup(setGroupDict[setDeco].GetRandomValue());
            foundSetDeco = true;
            currentEnemyValue += setGroup.GroupValue * EnemyDecorator.enemyValueMultiplier;
            // A template that forbids adds ends the room with just its own enemies.
            canHaveAdds = setGroup.allowAdds;
        }

        if (canHaveAdds) {
            if (PopulateAvailableDecoList(enemyAddsGroupDict, tileGrid, true)) {
                if (!foundSetDeco) {
                    // A fresh holder for adds: no centre enemies, no further adds, and a coin flip
                    // on whether it spawns as a survival room.
                    addGroup = new EnemyGroup(0, false, UnityEngine.Random.value < .5f);
                }
                // Cap on add attempts: survival rooms use AddCountRange; core rooms use budget
                // over (spent + 1), truncated to 0..2, so a budget of 8 with a 3-point group gives
                // 8/4 = 2 and a 9-point group gives 0; with no set group, up to maxAttempts tries
                // are made.
                int adds = foundSetDeco ? survivalRoom ? AddCountRange : (int)Mathf.Clamp((roomEnemyValue / (currentEnemyValue + 1)), 0, 2) : maxAttempts;
                EnemyGroup nextGroup;
                for (int l = 0; l < adds; l++) {
                    if (availableDecorationsList.Count == 0) break;
                    // Each attempt has a 20% chance to stop, except the very first attempt of an
                    // adds-only room, which always draws.
                    if ((foundSetDeco || l > 0) && UnityEngine.Random.value < .2f) break;
                    nextGroup = ((WeightedItem<EnemyGroup>)wRandomizer.GetRandomItem()).item;
                    // Stops at the first add that would overspend, with no retry: budget 8, spent
                    // 6 and an Archer (3) gives -1, so the loop ends.
                    if (roomEnemyValue - currentEnemyValue - nextGroup.GroupValue < 0) break;
                    addGroupCount++;
                    if (foundSetDeco) {
                        // Marked as adds so addsCount grows; SpawnSurvivalRoom relies on this to
                        // split these tail entries off the survival enemies.
                        setGroup.Add(nextGroup.EnemyList, true);
                    } else {
                        addGroup.Add(nextGroup.EnemyList);
                    }
                    currentEnemyValue += EnemyDecorator.enemyValueMultiplier * nextGroup.GroupValue;
                }
            }
        }

        // A set group is always centred; adds alone are placed only if at least one add was taken.
        if (foundSetDeco) {
            PlaceEnemyGroup(setDeco, setGroup, tileGrid, room, true);
        } else if (addGroupCount > 0) {
            PlaceEnemyGroup(EnemyAddsDecoration.Adds4x4, addGroup, tileGrid, room, false);
        }       
    }

    /// <summary>
    /// Counts non-null Floor tiles and scales by calcSizeValueRatio, so walls and empty cells add
    /// nothing to the budget.
    /// </summary>
    public virtual float GetRoomValue(TileGrid tileGrid) {
        float result = 0;
        for (int r = 0; r < tileGrid.RowCount; r++) {
            for (int c = 0; c < tileGrid.ColCount; c++) {
                if (tileGrid[r, c] != null && tileGrid[r, c].terrain == Tile.TerrainType.Floor)
                    result++;
            }
        }
        return result * calcSizeValueRatio;
    }

    /// <summary>
    /// Returns false when the shape has no spot. Survival groups ignore the found spot and spawn
    /// relative to the room origin without placing the shape; other groups place the shape and
    /// spawn at its spot.
    /// </summary>
    public virtual bool PlaceEnemyGroup(EnemyDecoration givenDeco, EnemyGroup givenGroup, TileGrid givenTileGrid, Room givenRoom, bool spawnAtCenter) {
        IntVec2 pos = GetValidPosition(givenTileGrid, givenDeco, spawnAtCenter);
        // IntVec2.zero means "no spot"; the padded search never returns it because rows start at
        // roomPadding.x.
        if (pos == IntVec2.zero) {
            return false;
        } else if (givenGroup.isSurvivalRoom) {
            Vector2 spawnPos = givenRoom.GetWorldOrigin(givenTileGrid);
            SpawnSurvivalRoom(spawnPos, givenTileGrid, givenGroup, givenRoom);
        } else {
            givenDeco.Place(givenTileGrid, pos.x, pos.y);
            // Grid rows run downward in world space: row 5, column 3 maps to origin + (3, -5).
            Vector2 spawnPos = givenRoom.GetWorldOrigin(givenTileGrid) + new Vector2(pos.y, -pos.x);
            SpawnEnemies(spawnPos, givenDeco, givenGroup, givenRoom.EnemiesTrans);
        }        
        return true;
    }

    /// <summary>
    /// Collects every padded cell where the shape fits, skipping an optional square around the grid
    /// centre when excludeRange is positive. On a 20-row by 30-column grid with range 2, rows 8 to
    /// 11 and columns 13 to 16 are excluded.
    /// </summary>
    public virtual List<IntVec2> GetValidPositionList(TileGrid givenTileGrid, EnemyDecoration givenDeco, float excludeRange = -1) {
        validPositions.Clear();

        int boardRows = givenTileGrid.RowCount;
        int boardCols = givenTileGrid.ColCount;
        bool excludeCenter = excludeRange > 0;
        // The square is measured in (row, column) terms: x bounds rows and y bounds columns,
        // matching the checks below.
        Vector2 excludeMin = new Vector2(boardRows, boardCols) * .5f - Vector2.one * excludeRange;
        Vector2 excludeMax = new Vector2(boardRows, boardCols) * .5f + Vector2.one * excludeRange;

        // Upper bounds are exclusive, so on 20 rows only rows 4 to 15 are tried.
        for (int r = roomPadding.x; r < boardRows - roomPadding.x; r++) {
            for (int c = roomPadding.y; c < boardCols - roomPadding.y; c++) {
                if (excludeCenter && r >= excludeMin.x && r < excludeMax.x && c >= excludeMin.y && c < excludeMax.y) continue;
                if (givenDeco.CanPlace(givenTileGrid, r, c)) {
                    validPositions.Add(new IntVec2(r, c));
                }
            }
        }

        return validPositions;
    }

    /// <summary>
    /// Tries the exact centre first when asked, then any random padded spot. If neither works, the
    /// shape is removed from availableDecorationsList and zero is returned.
    /// </summary>
    public virtual IntVec2 GetValidPosition(TileGrid givenTileGrid, EnemyDecoration givenDeco, bool spawnAtCenter = false, float excludeRange = -1) {
        if (spawnAtCenter) {
            // Top-left corner that centres the shape: a 20x20 grid and 6x6 shape give (7, 7).
            IntVec2 centerPos = new IntVec2(Mathf.FloorToInt((givenTileGrid.RowCount - givenDeco.RowCount) * .5f), Mathf.FloorToInt((givenTileGrid.ColCount - givenDeco.ColCount) * .5f));
            if (givenDeco.CanPlace(givenTileGrid, centerPos.x, centerPos.y)) return centerPos;
        }

        GetValidPositionList(givenTileGrid, givenDeco, excludeRange);
        if (validPositions.Count > 0) {
            return validPositions.GetRandomValue<IntVec2>();
        }
        availableDecorationsList.Remove(givenDeco);
        return IntVec2.zero;
    }

    /// <summary>
    /// Spawns each enemy of the group in order. The first centreCount enemies (clamped to 4) form a
    /// formation around the shape centre; later enemies try free corners when there is a formation,
    /// or random unclaimed spots inside the shape when there is none. An enemy with no spot after 4
    /// tries is skipped.
    /// </summary>
    public virtual void SpawnEnemies(Vector2 givenLoc, EnemyDecoration givenDeco, EnemyGroup givenEnemyGroup, Transform givenTrans) {
        int enemyCount = givenEnemyGroup.GroupCount;
        Vector2 sPos;
        Vector2 groupOriginOffset = Vector2.zero;
        // Offset from the shape's corner to its centre: a 4x4 shape gives (2, -2), and a one-tile
        // dimension falls back to spawnOffset's half-tile component.
        Vector2 baseOffset = new Vector2(givenDeco.ColCount > 1 ? Mathf.FloorToInt(givenDeco.ColCount * .5f) : spawnOffset.x, (givenDeco.RowCount > 1 ? -Mathf.FloorToInt(givenDeco.RowCount * .5f) : spawnOffset.y));
        // Centre counts above maxCenterEnemies are clamped, so a survival adds group with 6 adds
        // still forms at most a 4-enemy formation.
        int cCount = Mathf.Clamp(givenEnemyGroup.centerCount, 0, EnemyGroup.maxCenterEnemies);
        bool isCenterSpawn = cCount > 0;
        for (int i = 0; i < enemyCount; i++) {
            sPos = Vector2.zero;
            if (cCount > 0) {
                // Center Pos
                if (isCenterSpawn) {
                    // Once the last formation slot is filled, the remaining enemies move to the
                    // corner branch below.
                    if (i == cCount - 1) isCenterSpawn = false;
                    switch (cCount) {
                        case 1:
                            groupOriginOffset = Vector2.zero;
                            break;
                        case 2:
                            groupOriginOffset = i == 0 ? Vector2.left : Vector2.right;
                            // With two centre enemies on a 6-wide shape, the pair sits 1.5 units
                            // left and right of centre.
                            groupOriginOffset *= givenDeco.ColCount * survivalRoomChestChance;
                            break;
                        default:
                            groupOriginOffset = Globals.GetCirclePositionVector(cCount, i);
                            // Circle points are scaled by 20% of the shape's width and height,
                            // keeping 3- or 4-enemy rings inside the shape.
                            groupOriginOffset = new Vector2(groupOriginOffset.x * givenDeco.ColCount * .2f, groupOriginOffset.y * givenDeco.RowCount * .2f);
                            break;
                    }
                    sPos = givenLoc + baseOffset + groupOriginOffset;
                } else {
                    // Both operands are int, so the quotient is 0 for counts 1 to 3 and 1 for 4,
                    // making innerPad 1 or 0.
                    float innerPad = 1 - cCount / EnemyGroup.maxCenterEnemies;
                    for (int j = 0; j < EnemyGroup.maxCenterEnemies; j++) {
                        // Picks a random corner; on a 6x6 shape with innerPad 1 the corners sit 2
                        // units from centre in each axis. Up to 4 random corner picks are tried,
                        // and only exact matches with used positions are rejected.
                        groupOriginOffset = baseOffset + new Vector2((UnityEngine.Random.value < .5f ? -1 : 1) * (float)(givenDeco.ColCount * .5f - innerPad), (UnityEngine.Random.value < .5f ? -1 : 1) * (float)(givenDeco.RowCount * .5f - innerPad));
                        if(!currentEnemyPositions.Contains(givenLoc + groupOriginOffset)) {
                            sPos = givenLoc + groupOriginOffset;
                            break;
                        }
                    }
                }
            } else {
                Vector2 checkPos;
                bool tooClose;
                for (int j = 0; j < EnemyGroup.maxCenterEnemies; j++) {
                    // Random point inside the shape with a half-tile margin: a 4x4 shape gives
                    // each axis a range from -1.5 to 1.5 around the centre.
                    groupOriginOffset = baseOffset + new Vector2(UnityEngine.Random.Range(-givenDeco.ColCount * .5f + spawnOffset.x, givenDeco.ColCount * .5f + spawnOffset.y), UnityEngine.Random.Range(-givenDeco.RowCount * .5f + spawnOffset.x, givenDeco.RowCount * .5f + spawnOffset.y));
                    checkPos = givenLoc + groupOriginOffset;
                    if (!currentEnemyPositions.Contains(checkPos)) {
                        tooClose = false;
                        for (int k = 0; k < currentEnemyPositions.Count; k++) {
                            // Also rejects points within .25 of any enemy already placed in this
                            // room, including those from earlier groups.
                            if (Vector2.Distance(currentEnemyPositions[k], checkPos) <= .25f) {
                                tooClose = true;
                                break;
                            }
                        }
                        if (!tooClose) {
                            sPos = checkPos;
                            break;
                        }
                    }
                }
            }
            // Vector2.zero doubles as "no spot found", so a point landing exactly at world zero
            // would also be skipped.
            if (sPos == Vector2.zero) continue;
            currentEnemyPositions.Add(sPos);
            Enemy newEnemy = Enemy.Spawn(givenEnemyGroup.EnemyList[i], (Vector3)sPos, givenTrans, true, false, false, false, false);
            newEnemy.name += Globals.generatedPostfix;
            Level.totalEnemyCount++;
            // Double-enemy mode adds a copy within 1.5 units of the first, and co-op adds a third;
            // every spawn counts toward Level.totalEnemyCount.
            if(Level.doubleEnemies) {
                newEnemy = Enemy.Spawn(givenEnemyGroup.EnemyList[i], (Vector3)(sPos + UnityEngine.Random.insideUnitCircle * 1.5f), givenTrans, true, false, false, false, false);
                newEnemy.name += Globals.generatedPostfix;
                Level.totalEnemyCount++;
                if (GameController.coopOn) {
                    newEnemy = Enemy.Spawn(givenEnemyGroup.EnemyList[i], (Vector3)(sPos + UnityEngine.Random.insideUnitCircle * 1.5f), givenTrans, true, false, false, false, false);
                    newEnemy.name += Globals.generatedPostfix;
                    Level.totalEnemyCount++;
                }
            }
        }
    }

    /// <summary>
    /// Splits the non-add enemies into batches. Each batch gets a SurvivalRoom, and each enemy
    /// becomes an EnemyFactory on a free tile away from the room centre. Adds at the end of the
    /// list are then spawned directly through PlaceEnemyGroup.
    /// </summary>
    public virtual void SpawnSurvivalRoom(Vector2 givenLoc, TileGrid givenTileGrid, EnemyGroup givenEnemyGroup, Room givenRoom) {
        // Adds were appended last by Decorate, so the first GroupCount - addsCount entries are the
        // survival enemies.
        int enemyCount = givenEnemyGroup.GroupCount - givenEnemyGroup.addsCount;
        int survivalSubRoomModulo = 4;
        Vector2 subRoomSize = new Vector2(givenRoom.tileGrid.ColCount, givenRoom.tileGrid.RowCount);
        float subSpawnTimerInterval = 1;
        Vector2 subRoomOffset = new Vector2(givenTileGrid.ColCount, -givenTileGrid.RowCount) * .5f;
        IntVec2 ePos;
        int subRoomMod;
        if (givenEnemyGroup.centerCount > 0) {
            subRoomMod = givenEnemyGroup.centerCount;
        } else {
            // With no centre count, batches hold 4, except exactly 5 enemies stay in one batch of
            // 5 instead of 4 plus 1; 7 enemies give batches at 0 and 4.
            subRoomMod = (enemyCount - survivalSubRoomModulo == 1 ) ? enemyCount : survivalSubRoomModulo;
        }
        SurvivalRoom survivor = null;
        List<EnemyFactory> efFunctionList = null;
        // Reassigns the field to the list it already holds, excluding a radius-2 square at the
        // centre so factories do not sit in the middle of the room.
        validPositions = GetValidPositionList(givenTileGrid, EnemySurvivalDecoration.EnemyPlaceDeco, 2f);
        for (int i = 0; i < enemyCount; i++) {
            // The first enemy of each batch opens a new SurvivalRoom; later enemies are parented
            // to the most recent one.
            if (i % subRoomMod == 0) {
                survivor = GameObject.Instantiate(SurvivalRoom.Prefab, givenLoc + subRoomOffset, Quaternion.identity, givenRoom.EnemiesTrans).GetComponent<SurvivalRoom>();
                survivor.order = Mathf.FloorToInt(i / subRoomMod);
                survivor.name += Globals.generatedPostfix;
                if (i == 0) {
                    // Only the first SurvivalRoom gets a live collider, sized to the room minus 2
                    // in each dimension; later ones have every collider disabled.
                    survivor.GetComponent<BoxCollider2D>().size = subRoomSize - Vector2.one * 2f;
                } else {
                    Collider2D[] subRoomColliders = survivor.GetComponents<Collider2D>();
                    for (int c = 0; c < subRoomColliders.Length; c++) subRoomColliders[c].enabled = false;
                }
                efFunctionList = new List<EnemyFactory>();
            }
            // When tiles run out, the remaining enemies get no factory, but a new SurvivalRoom is
            // still opened at each batch boundary.
            if (validPositions.Count == 0) continue;
            ePos = validPositions.GetRandomValue<IntVec2>();
            if (ePos == IntVec2.zero) continue;
            // Removing the used tile keeps two factories off the same tile.
            validPositions.Remove(ePos);
            EnemySurvivalDecoration.EnemyPlaceDeco.Place(givenTileGrid, ePos.x, ePos.y);
            // Same row/column-to-world mapping as PlaceEnemyGroup, shifted by spawnOffset.
            EnemyFactory ef = GameObject.Instantiate(EnemyFactory.Prefab, givenLoc + new Vector2(ePos.y, -ePos.x) + spawnOffset, Quaternion.identity, survivor.transform).GetComponent<EnemyFactory>();
            ef.enemyPrefabKey = givenEnemyGroup.EnemyList[i].ToString();
            // Staggers starts within a batch by .125 per slot, with 1 extra for the very first
            // enemy: batch size 3 gives 1.0, .125, .25, then 0 for the next batch's first enemy.
            ef.spawnTimer = i % subRoomMod * .125f + (i == 0 ? subSpawnTimerInterval : 0);
            ef.invalidSpawnArea = Vector2.zero;
            ef.enemiesPerCycle = 1;
            // In double-enemy mode each factory runs 2 cycles, or 3 in co-op, and the total enemy
            // count is raised by the full number it will spawn.
            if (Level.doubleEnemies) {
                ef.spawnArea = Vector2.one * 1.5f;
                ef.spawnInterval = survivalRoomChestChance;
                ef.maxSpawnCycles = GameController.coopOn ? 3 : 2;
            } else {
                ef.spawnArea = Vector2.zero;
                ef.maxSpawnCycles = 1;
            }
            efFunctionList.Add(ef);
            Level.totalEnemyCount += ef.maxSpawnCycles * ef.enemiesPerCycle;
        }
        // survivor holds the last SurvivalRoom created, so only that one can get the chest.
        if (survivor != null && UnityEngine.Random.value < survivalRoomChestChance) {
            survivor.spawnTreasureChest = true;
            survivor.treasureChestLootID = "TreasureChestSmall";
        }
        // Moves the tail adds into a fresh group whose centre count equals the number of adds. It
        // is placed centred on the Adds4x4 shape and spawned immediately, unlike the
        // factory-driven survival enemies.
        if (givenEnemyGroup.addsCount > 0) {
            int adds = givenEnemyGroup.GroupCount - givenEnemyGroup.addsCount;
            EnemyGroup addsGroup = new EnemyGroup(givenEnemyGroup.addsCount, false, false);
            for (int i = adds; i < givenEnemyGroup.GroupCount; i++) {
                addsGroup.Add(givenEnemyGroup.EnemyList[i]);
            }
            PlaceEnemyGroup(EnemyAddsDecoration.Adds4x4, addsGroup, givenTileGrid, givenRoom, true);
        }
    }

    /// <summary>
    /// An ordered list of enemy types plus spawn settings: how many lead enemies form the centre
    /// formation, whether adds may be appended, whether it spawns as a survival room, and how many
    /// trailing entries are adds.
    /// </summary>
    public class EnemyGroup {
        /// <summary>
        /// SpawnEnemies clamps centre formations to this count and uses it as its retry count for
        /// finding a spot.
        /// </summary>
        public const int maxCenterEnemies = 4;
        private List<Enemy.EName> enemyList;        
        public bool allowAdds;
        /// <summary>
        /// Counts trailing entries added with isAdd; it is never copied, so copies start at 0.
        /// </summary>
        public int addsCount = 0;
        public bool isSurvivalRoom;
        public int centerCount;

        public EnemyGroup(int centerEnemies = 0, bool addsAllowed = true, bool survivalRoom = false) {
            enemyList = new List<Enemy.EName>();
            centerCount = centerEnemies;
            allowAdds = addsAllowed;
            isSurvivalRoom = survivalRoom;
        }

        public EnemyGroup(Enemy.EName givenEnemy, int centerEnemies = 0, bool addsAllowed = true, bool survivalRoom = false) {
            enemyList = new List<Enemy.EName>();
            enemyList.Add(givenEnemy);
            centerCount = centerEnemies;
            allowAdds = addsAllowed;
            isSurvivalRoom = survivalRoom;
        }

        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later edits through either side
        /// affect both.
        /// </summary>
        public EnemyGroup(List<Enemy.EName> givenList, int centerEnemies = 0, bool addsAllowed = true, bool survivalRoom = false) {
            enemyList = givenList == null ? new List<Enemy.EName>() : givenList;
            centerCount = centerEnemies;
            allowAdds = addsAllowed;
            isSurvivalRoom = survivalRoom;
        }

        /// <summary>
        /// Copies the enemy list into a new list so the copy can grow without touching the
        /// template; addsCount is not carried over.
        /// </summary>
        public EnemyGroup(EnemyGroup givenGroup) {
            enemyList = givenGroup.EnemyList.ToList();
            centerCount = givenGroup.centerCount;
            allowAdds = givenGroup.allowAdds;
            isSurvivalRoom = givenGroup.isSurvivalRoom;
        }

        public List<Enemy.EName> EnemyList => enemyList;

        public int GroupCount => enemyList.Count;

        /// <summary>
        /// Summed from the static value table every time it is read; an empty group is worth 0, and
        /// an enemy with no entry in the table throws.
        /// </summary>
        public float GroupValue {
            get {
                float result = 0;
                for (int i = 0; i < enemyList.Count; i++) result += enemyValuesDict[enemyList[i]];
                return result;
            }
        }

        /// <summary>
        /// Returns this so template definitions can chain Add calls; isAdd marks the entry as an
        /// add for survival splitting.
        /// </summary>
        public EnemyGroup Add(Enemy.EName givenEnemy, bool isAdd = false) {
            enemyList.Add(givenEnemy);
            if (isAdd) addsCount++;
            return this;
        }

        public EnemyGroup Add(List<Enemy.EName> givenList, bool isAdd = false) {
            if(givenList == null) return this;
            enemyList.AddRange(givenList);
            if (isAdd) addsCount += givenList.Count;
            return this;
        }

        /// <summary>
        /// Removes only the first matching entry, leaving other copies of the same enemy in place.
        /// </summary>
        public EnemyGroup Remove(Enemy.EName givenEnemy) {
            enemyList.Remove(givenEnemy);
            return this;
        }

        public EnemyGroup Remove(List<Enemy.EName> givenList) {
            if (givenList == null) return this;
            for (int i = 0; i < givenList.Count; i++) {
                enemyList.Remove(givenList[i]);
            }
            return this;
        }

        public bool Contains(Enemy.EName givenEnemy) {
            return enemyList.Contains(givenEnemy);
        }

        /// <summary>
        /// A null allowed list permits everything; otherwise every enemy in the group must appear
        /// in it.
        /// </summary>
        public bool IsAllowed(List<Enemy.EName> givenList) {
            if (givenList != null) {
                for (int i = 0; i < enemyList.Count; i++) {
                    if (!givenList.Contains(enemyList[i])) return false;
                }
            }
            return true;
        }
    }
}
