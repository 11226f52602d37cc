/*
 * Builds, runs and tears down parts of a player character as a Unity Entity. Awake creates the
 * per-player collections, the overdrive decay stats and the shared direction-keyed animation name
 * table; InitComponents and Start then find child transforms, spawn HUD and effect objects under a
 * per-player container, pick an outfit and item by scene type, and add the player to the
 * GameController lists. Each frame, Update runs health regeneration, overdrive, the base Entity
 * update, health degeneration and emote input in that order. Health regeneration is a small
 * flag-driven cycle around a ChaosStopwatch, and damage events reset it. The animation properties
 * turn a base clip name and the current facing into a clip name, and the forehand/backhand getters
 * flip two flags so that swings alternate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Chaos;
using Chaos.ListExtensions;

public partial class Player : Entity
{
    /// <summary>
    /// Static delegates are shared by every Player, so a handler added here is shared across all
    /// instances; the skill and combat handlers below belong to a single player.
    /// </summary>
    public static Player.PlayerEventHandler playerSpawnEventHandlers;
    public static Player.PlayerEventHandler playerDestroyEventHandlers;
    public static Player.PlayerEventHandler playerHideEventHandlers;
    public static Player.PlayerEventHandler playerShowEventHandlers;
    public Player.SkillEventHandler skillPickUpEventHandlers;
    public Player.SkillEventHandler skillDropEventHandlers;
    public Player.SkillEventHandler skillRemoveEventHandlers;
    public Player.SkillEventHandler skillChangedEventHandlers;
    public Player.SkillEventHandler skillEnterEventHandlers;
    public Player.SkillEventHandler skillExecEventHandlers;
    public Player.SkillEventHandler skillExitEventHandlers;
    public Player.SkillEventHandler skillEmpowerEventHandlers;
    public Player.AssignSkillSlotEventHandler assignSkillSlotEventHandlers;
    public Player.SkillCancelEventHandler cancelToBasicEventHandlers;
    public Player.SkillCancelEventHandler cancelFromBasicEventHandlers;
    public Player.SkillCancelEventHandler cancelToDashEventHandlers;
    public Player.EmptyEventHandler hurtRecoverEventHandlers;
    public Player.EnemyKillEventHandler enemyKillEventHandlers;
    public Player.AbsEnemyKillEventHandler absEnemyKillEventHandlers;
    public Player.OnSurvivalRoomEnterEventHandler onSurvivalRoomEnterHandlers;
    public static Player.OutfitEquipEventHandler outfitEquipEventHandlers;
    public static Player.OutfitEquipActualEventHandler outfitEquipActualEventHandlers;

    /// <summary>
    /// Used to fetch this player's PlayerData in Start and to name the "Player{id}Objects"
    /// container and the overhead prompt.
    /// </summary>
    public int playerID;

    private Player instance;
    [HideInInspector] public PlayerData playerData;
    [HideInInspector] public Material spriteMaterial;

    private const string forehandAnimStr = "Forehand";
    private const string backhandAnimStr = "Backhand";
    private const string pbaoeAnimStr = "PBAoE";
    private const string kickAnimStr = "Kick";
    private const string chargeAnimStr = "Charge";
    private const string dashAnimStr = "Dash";
    private const string slideAnimStr = "Slide";
    private const string parryAnimStr = "Parry";
    private const string hurtAnimStr = "Hurt";
    private const string gslamAnimStr = "GroundSlam";
    private const string jumpAnimStr = "Jump";
    private const string fallAnimStr = "Fall";

    /// <summary>
    /// Static, so all players share one table, filled once by LoadAnimStrDict; it maps base clip
    /// name, then facing, to the full clip name.
    /// </summary>
    private static Dictionary<string, Dictionary<FacingDirection, string>> animStrDict;

    public Color OutlineColor = new Color(0.71f, 0.89f,0.89f, 0.53f);
    public Color OutlineColor2 = new Color(0.71f, 0.89f,0.89f, 0.2f);
    public Color OutlineColorDisabled = Globals.transparentColor;
    public Color OutlineColor2Disabled = Globals.transparentColor;

    private Player.SkillState overdriveSkillRef;

    /// <summary>
    /// overdriveMinValue is the floor of the OverdriveProgress setter's clamp, so any value written
    /// through the setter stays at or above 0.01.
    /// </summary>
    private float overdriveInvincibleTime = 0.25f;
    private float overdriveMinValue = 0.01f;
    private float overdriveValue;

    public bool overdriveReady;
    private bool overdriveTimedOut = true;

    /// <summary>
    /// Restarted whenever overdrive progress rises; SetODPauseValue replaces its 0.75 delay with
    /// the modified stat value.
    /// </summary>
    protected ChaosQuickStopwatch odPauseStopwatch = new ChaosQuickStopwatch(0.75f);

    /// <summary>
    /// The OverdriveProgress setter and OverdrivePercentage write 100f directly rather than reading
    /// this constant.
    /// </summary>
    private const float overdriveMaxValue = 100f;
    private const float odPauseValue = 0.75f;

    /// <summary>
    /// Both flags are written only by the ForehandAnimStr and BackhandAnimStr getters, which
    /// together make NextHandAnimStr alternate swings.
    /// </summary>
    protected bool playForehandAnim;
    protected bool forehandAnimPlayed;

    private OverdriveCard overdriveCard;
    /// <summary>
    /// Holds the base pause length; SetODPauseValue adds or removes modifiers on it and copies the
    /// result into odPauseStopwatch.
    /// </summary>
    private SyncedNumVarStat odPauseValStat = new SyncedNumVarStat(Player.odPauseValue);
    
    public Player.OverdriveEvent overdriveEventHandlers;
    [HideInInspector] public SyncedNumVarStat overdriveBuildDecayRate;
    [HideInInspector] public SyncedNumVarStat overdriveActiveDecayRate;
    /// <summary>
    /// Awake points this at overdriveBuildDecayRate itself, so while assigned, changes made through
    /// it change that same stat object.
    /// </summary>
    [HideInInspector] public SyncedNumVarStat curOverdriveDecayRate;
    /// <summary>
    /// When true, any increase written to OverdriveProgress is dropped; decreases still apply.
    /// </summary>
    [HideInInspector] public BoolVarStat ignoreODValMod = new BoolVarStat(false);

    private DustEmitter dustEmitter;
    /// <summary>
    /// Local simulation space keeps emote particles moving with the emitter, which Start parents
    /// directly to the player transform.
    /// </summary>
    private ParticleSystemOverride emoteOverride = new ParticleSystemOverride()
    {
        simulationSpace = ParticleSystemSimulationSpace.Local
    };
    private EmoteEmitter emoteEmitter;
    /// <summary>
    /// Serves as the emote cooldown, reusing the 0.75 pause value: while it runs, HandleEmote
    /// ignores all input.
    /// </summary>
    private ChaosQuickStopwatch emoteStopwatch = new ChaosQuickStopwatch(Player.odPauseValue);

    public const int maxSkillCount = 6;
    [HideInInspector] public Dictionary<string, Player.SkillState> skillsDict;
    [HideInInspector] public string[] skillIDs;
    [HideInInspector] public SkillState[] skillStates;
    [HideInInspector] public SkillState[] assignedSkills;
    [HideInInspector] public CooldownManager cooldownManager;
    [HideInInspector] public LowerHUD lowerHUD;
    [HideInInspector] public PlayerStatusBar statusBar;
    [HideInInspector] public SkillState stockSkill;

    public static GoldWallet goldDebtWallet;
    public static GoldWallet goldWallet;
    public static PlatWallet platWallet;
    [HideInInspector] public BoolVarStat overdriveDoubleStat = new BoolVarStat(false);
    [HideInInspector] public BoolVarStat overdriveMultiStat = new BoolVarStat(false);
    [HideInInspector] public SyncedNumVarStat overdriveRaffleStat = new SyncedNumVarStat(0f);
    [HideInInspector] public BoolVarStat overdriveForceInstead = new BoolVarStat(false);
    [HideInInspector] public BoolVarStat overdriveResetsCD = new BoolVarStat(false);
    [HideInInspector] public BoolVarStat overdriveHealsInstead = new BoolVarStat(false);
    private int overdriveHealValue = 25;
    private bool overdriveDoubleUsed;
    [HideInInspector] public BoolVarStat ignoreDashSlide = new BoolVarStat(false);
    /// <summary>
    /// Awake seeds this list with the player's own GameObject.
    /// </summary>
    [HideInInspector] public List<GameObject> playerSummonsList;
    protected bool dashSlideIgnored;
    public BoolVarStat degenHealth = new BoolVarStat(false);
    private AttackInfo degenAtkInfo;
    /// <summary>
    /// Spacing between degeneration ticks: 0.25 normally, and Start sets it to 0.4 when co-op is
    /// on.
    /// </summary>
    private ChaosQuickStopwatch degenStopwatch = new ChaosQuickStopwatch(0.25f);

    [HideInInspector] public Transform leftHandTransform;
    [HideInInspector] public Transform rightHandTransform;

    private SpriteTrail spriteTrail;
    [HideInInspector] public OverdriveEffects overdriveEffects;

    public Player.ParryEventHandler parryEventHandlers;
    private BoolVarStat parryAvailStat = new BoolVarStat(false);
    private Vector2 parryInputVec;
    private bool parryActive;
    private float parryActiveTime = 0.25f;

    [HideInInspector] public SyncedNumVarStat runSpeedupStat = new SyncedNumVarStat(2f);

    [HideInInspector] public BoolVarStat healthRegenStat = new BoolVarStat(false);
    
    #pragma warning disable
    /// <summary>
    /// Handle returned by ChaosStopwatch.Begin for the current regen cycle; HandleHealthRegen polls
    /// it and StopRegenEvent stops it.
    /// </summary>
    private int regenStopwatchID;
    #pragma warning restore

    /// <summary>
    /// regenEnabled mirrors healthRegenStat; regenStarted means the cycle's stopwatch has begun;
    /// regenCompleted means the cycle finished or regen is off. HandleHealthRegen returns early
    /// while regenCompleted is true.
    /// </summary>
    private bool regenEnabled;
    private bool regenStarted;
    private bool regenCompleted;
    /// <summary>
    /// After an 8 second wait, one health point is added every 0.05 seconds.
    /// </summary>
    private float regenInterval = 0.05f;
    private float regenDelay = 8f;
    /// <summary>
    /// Makes the start sound and effect play once per cycle; regenAudioInterval counts ticks so a
    /// sound plays on every fifth one.
    /// </summary>
    private bool regenEffectPlayed;
    private int regenAudioInterval;
    private ParticleEffect regenEffect;

    protected Vector2 reqTeleLocation = Vector2.zero;

    public string outfitID = "default";
    private NumVarStat outfitColorStat = new SyncedNumVarStat(0f);
    private NumVarStatMod outfitColorMod = new NumVarStatMod("BaseOutfitColor", 0f, 99, VarStatModType.Override, false);
    [HideInInspector] public BoolVarStat outfitEnhanceAllowStat = new BoolVarStat(true);

    /// <summary>
    /// Created on first read of FallDamage with a base of 25.
    /// </summary>
    protected SyncedNumVarStat _fallDamage;
    

    [HideInInspector] public GameObject dashTrails;
    [HideInInspector] public NewItemNoticeUI newItemNoticeUI;

    [HideInInspector] public string designatedItemID = "default";

    [HideInInspector] public PlayerHUD hud;
    [HideInInspector] public GameObject deathMenu;
    [HideInInspector] public UnityEngine.UI.Graphic[] deathMenuItems;
    [HideInInspector] public OverheadPrompt overheadPrompt;
    [HideInInspector] public ChaosInputDevice inputDevice;
    [HideInInspector] public TargetLine targetLine;
    [HideInInspector] public PlayerMarker playerMarker;
    [HideInInspector] public ThrownItem throwScript;
    [HideInInspector] public GameObject hurtBoxObj;
    [HideInInspector] public Transform attackOriginTrans;
    [HideInInspector] public Transform cameraLockTransform;

    public Vector2 lastCheckpoint;
    [HideInInspector] public Light playerLight;
    [HideInInspector] public float initLightIntensity;
    [HideInInspector] public float currentLightIntensity;
    [HideInInspector] public Color capeColor;

    public int outfitColorIndex = 0;
    [HideInInspector] public bool outfitEnhanced;
    [HideInInspector] public Outfit equippedOutfit;

    [HideInInspector] public SortSpriteLayer spriteSorter;

    public PlayerMinimapPortrait playerMinimapPortrait;

    private ChaosQuickStopwatch stuckInWallTimer = new ChaosQuickStopwatch(1f);
    private bool floorPosFound = false;
    private bool dirFloorPosFound = false;
    private int[] floorDistances = new int[8] { -1, -1, -1, -1, -1, -1, -1, -1 };
    private float[] floorFloatDistances = new float[8] { -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f };
    public PlayerEndStats stats;
    public bool spawnGhostOnDeath;

    private string[] randRelicIDs;
    public Dictionary<SpellBookUI.SkillEquipType, List<string>> randSkillsDict;
    private string[] randOutfitIDs;
    private int randRelicCount;
    private int randOutfitCount;

    private static GameObject playerPrefab;
    private static GameObject playerHUDPrefab;
    [HideInInspector] public Transform playerObjTrans;
    private static GameObject playerObjectsPrefab;

    private static NewSpellHandler _newSpellHandler;


    private Vector2 tempInputVec;
    private static Vector2 safeLoc;

    public Player Instance
    {
        get
        {
            return this.instance;
        }
    }

    #region SkillAnimationStringHandlers
    /// <summary>
    /// Each of these getters looks up the base name, then the current facingDirection. For example,
    /// facing Left gives "PBAoELeft". The lookup throws if LoadAnimStrDict has not run or if the
    /// facing is not Neutral, Up, Down, Left or Right.
    /// </summary>
    protected string PBAoEAnimStr
    {
        get
        {
            return Player.animStrDict[Player.pbaoeAnimStr][this.facingDirection];
        }
    }

    protected string KickAnimStr
    {
        get
        {
            return Player.animStrDict[Player.kickAnimStr][this.facingDirection];
        }
    }

    protected string ChargeAnimStr
    {
        get
        {
            return Player.animStrDict[Player.chargeAnimStr][this.facingDirection];
        }
    }

    protected string DashAnimStr
    {
        get
        {
            return Player.animStrDict[Player.dashAnimStr][this.facingDirection];
        }
    }

    protected string SlideAnimStr
    {
        get
        {
            return Player.animStrDict[Player.slideAnimStr][this.facingDirection];
        }
    }

    protected string ParryAnimStr
    {
        get
        {
            return Player.animStrDict[Player.parryAnimStr][this.facingDirection];
        }
    }
    protected string HurtAnimStr
    {
        get
        {
            return Player.animStrDict[Player.hurtAnimStr][this.facingDirection];
        }
    }
    protected string JumpAnimStr
    {
        get
        {
            return Player.animStrDict[Player.jumpAnimStr][this.facingDirection];
        }
    }
    protected string FallAnimStr
    {
        get
        {
            return Player.animStrDict[Player.fallAnimStr][this.facingDirection];
        }
    }
    protected string GSlamAnimStr
    {
        get
        {
            // Ground slam has only Up and Down clips: Down gives "GroundSlamDown", and Left,
            // Right, Neutral and Up all give "GroundSlamUp".
            return Player.animStrDict[Player.gslamAnimStr][(this.facingDirection == FacingDirection.Down) ? FacingDirection.Down : FacingDirection.Up];
        }
    }
    /// <summary>
    /// The getter has side effects: it queues a backhand as the next swing and records that a
    /// forehand was played.
    /// </summary>
    protected string ForehandAnimStr
    {
        get
        {
            this.playForehandAnim = false;
            this.forehandAnimPlayed = true;
            return Player.animStrDict[Player.forehandAnimStr][this.facingDirection];
        }
    }
    /// <summary>
    /// Mirror of ForehandAnimStr: it queues a forehand next and records that a backhand was played.
    /// </summary>
    protected string BackhandAnimStr
    {
        get
        {
            this.playForehandAnim = true;
            this.forehandAnimPlayed = false;
            return Player.animStrDict[Player.backhandAnimStr][this.facingDirection];
        }
    }
    /// <summary>
    /// Alternates swings. Trace: playForehandAnim starts false, so the first read returns Backhand
    /// and sets it true; the second returns Forehand and sets it false again.
    /// </summary>
    protected string NextHandAnimStr
    {
        get
        {
            return this.playForehandAnim ? this.ForehandAnimStr : this.BackhandAnimStr;
        }
    }
    /// <summary>
    /// Repeats the last swing through the same getters. Those getters write back the flags that are
    /// already set, so the alternation state is unchanged; before any swing it returns Backhand.
    /// </summary>
    protected string LastHandAnimStr
    {
        get
        {
            return this.forehandAnimPlayed ? this.ForehandAnimStr : this.BackhandAnimStr;
        }
    }
    #endregion

    /// <summary>
    /// The stopwatch keeps its old delay until SetDelay runs, so the modified stat value is pushed
    /// into it right after each change.
    /// </summary>
    public void SetODPauseValue(NumVarStatMod givenStatMod, bool givenStatus)
    {
        this.odPauseValStat.Modify(givenStatMod, givenStatus);
        this.odPauseStopwatch.SetDelay(this.odPauseValStat.CurrentValue);
    }

    /// <summary>
    /// On a rise, the setter either drops the write when ignoreODValMod is set or restarts the
    /// pause stopwatch; it then clamps to [0.01, 100]. For example, going from 90 to 130 starts the
    /// stopwatch and stores 100, and writing 0 stores 0.01.
    /// </summary>
    public float OverdriveProgress
    {
        get
        {
            return this.overdriveValue;
        }
        set
        {
            if (this.overdriveValue < value)
            {
                if (this.ignoreODValMod.CurrentValue)
                {
                    return;
                }
                this.odPauseStopwatch.IsRunning = true;
            }
            this.overdriveValue = Mathf.Clamp(value, this.overdriveMinValue, 100f);
        }
    }

    /// <summary>
    /// Progress over 100, clamped to 0..1; with the setter's 0.01 floor the lowest result through
    /// the setter is 0.0001.
    /// </summary>
    public float OverdrivePercentage
    {
        get
        {
            return Mathf.Clamp01(this.overdriveValue / 100f);
        }
    }

    /// <summary>
    /// Runs when healthRegenStat changes. Disabling sets started and completed to true so
    /// HandleHealthRegen returns early; enabling clears both.
    /// </summary>
    private void OnRegenStatChanged()
    {
        this.regenEnabled = this.healthRegenStat.CurrentValue;
        this.regenStarted = !this.regenEnabled;
        this.regenCompleted = !this.regenEnabled;
        if (this.health != null)
        {
            // The handler is removed before it may be re-added, so repeated enable events never
            // subscribe it twice; removing a delegate that is absent changes nothing.
            this.health.takeDamageEventHandlers -= this.StopRegenEvent;
            if (this.regenEnabled)
            {
                this.health.takeDamageEventHandlers += this.StopRegenEvent;
                // Resets the cycle so the regen delay starts from now.
                this.StopRegenEvent();
            }
            else
            {
                this.health.shieldStat.CurrentValue = 0f;
            }
        }
    }

    public SyncedNumVarStat FallDamage
    {
        get
        {
            if (this._fallDamage == null)
            {
                this._fallDamage = new SyncedNumVarStat(25f);
            }
            return this._fallDamage;
        }
    }

    /// <summary>
    /// Reads inputDevice without a null check, so it throws if called before one is assigned.
    /// </summary>
    public bool IsKeyboardInput
    {
        get
        {
            return this.inputDevice.inputScheme == ChaosInputDevice.InputScheme.Keyboard;
        }
    }

    /// <summary>
    /// True only in the Dead, Fall or Frozen FSM states, and false while no FSM exists.
    /// </summary>
    public bool InInterruptState
    {
        get
        {
            return this.fsm != null && (this.fsm.currentStateName == "Dead" || this.fsm.currentStateName == "Fall" || this.fsm.currentStateName == "Frozen");
        }
    }

    /// <summary>
    /// False without an FSM, or while in the TeleToLoc or Paused states.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            return this.fsm != null && this.fsm.currentStateName != "TeleToLoc" && this.fsm.currentStateName != "Paused";
        }
    }

    public bool IsDead
    {
        get
        {
            // The static string.Equals compares values and accepts null, so a null current state
            // name just gives false.
            return this.fsm != null && string.Equals(this.fsm.currentStateName, Player.deadStateName);
        }
    }

    /// <summary>
    /// Loaded from the bundle on first use and cached. Unity's overloaded == also treats a
    /// destroyed object as null, so a destroyed cache is reloaded.
    /// </summary>
    public static GameObject PlayerPrefab
    {
        get
        {
            if (Player.playerPrefab == null)
            {
                Player.playerPrefab = ChaosBundle.Get("Assets/Prefabs/Player/Player.prefab");
            }
            return Player.playerPrefab;
        }
    }

    public static GameObject PlayerHUDPrefab
    {
        get
        {
            // The ?? operator checks only for a real null reference, unlike the == check in
            // PlayerPrefab.
            return Player.playerHUDPrefab ?? (Player.playerHUDPrefab = ChaosBundle.Get("Assets/Prefabs/UI/PlayerHUD.prefab"));
        }
    }

    public static GameObject PlayerObjectsPrefab
    {
        get
        {
            return Player.playerObjectsPrefab ?? (Player.playerObjectsPrefab = ChaosBundle.Get("Assets/Prefabs/Player/PlayerObjects.prefab"));
        }
    }

    /// <summary>
    /// One handler is created lazily and shared by all players.
    /// </summary>
    public static NewSpellHandler NewSpellManager
    {
        get
        {
            if (Player._newSpellHandler == null)
            {
                Player._newSpellHandler = new NewSpellHandler();
            }
            return Player._newSpellHandler;
        }
    }

    public override void Awake()
    {
        if (this.instance != null && this.instance != this)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            // Sets up per-player collections, the cooldown manager and the decay stats before
            // anything else reads them. DontDestroyOnLoad keeps the player across scene loads.
            base.Awake();
            this.instance = this;
            this.skillsDict = new Dictionary<string, SkillState>();
            this.playerSummonsList = new List<GameObject>();
            this.playerSummonsList.Add(base.gameObject);
            this.cooldownManager = new CooldownManager();
            this.multiAnimHurt = true;
            this.overdriveBuildDecayRate = new SyncedNumVarStat(4.5f);
            this.overdriveActiveDecayRate = new SyncedNumVarStat(10f);
            this.curOverdriveDecayRate = this.overdriveBuildDecayRate;
            UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
            this.healthRegenStat.statChangedEventHandlers += this.OnRegenStatChanged;
            // The table is static, so only the first Awake while it is still null builds it.
            if (Player.animStrDict == null)
            {
                LoadAnimStrDict();
            }
        }
    }

    /// <summary>
    /// For each name in animStrList, it stores five entries: "Kick" gives Neutral and Up "KickUp",
    /// Down "KickDown", Left "KickLeft" and Right "KickRight". A repeated name overwrites its
    /// earlier entries.
    /// </summary>
    void LoadAnimStrDict()
    {
        Player.animStrDict = new Dictionary<string, Dictionary<FacingDirection, string>>();
        foreach (string animStr in Player.animStrList)
        {
            Player.animStrDict[animStr] = new Dictionary<FacingDirection, string>();
            Player.animStrDict[animStr][FacingDirection.Neutral] = animStr + "Up";
            Player.animStrDict[animStr][FacingDirection.Up] = animStr + "Up";
            Player.animStrDict[animStr][FacingDirection.Down] = animStr + "Down";
            Player.animStrDict[animStr][FacingDirection.Left] = animStr + "Left";
            Player.animStrDict[animStr][FacingDirection.Right] = animStr + "Right";
        }
    }

    /// <summary>
    /// Children are found by exact name; if one is missing, Find returns null and the following
    /// GetComponent call throws.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();
         
        this.spriteRenderer = base.transform.Find("PlayerSprite").GetComponent<SpriteRenderer>();
        this.playerLight = base.transform.Find("PlayerLight").GetComponent<Light>();
        // The starting intensity is saved so that ToggleOverdriveEffects can restore it when
        // overdrive ends.
        this.initLightIntensity = this.playerLight.intensity;
        this.currentLightIntensity = this.playerLight.intensity;
        // Each player gets its own container for HUD and effect objects, named by playerID, for
        // example "Player0Objects".
        this.playerObjTrans = UnityEngine.Object.Instantiate(Player.PlayerObjectsPrefab).transform;
        this.playerObjTrans.name = "Player" + this.playerID.ToString() + "Objects";
        this.playerMarker = Globals.ChaosInst<PlayerMarker>(PlayerMarker.PlayerMarkerPrefab, this.playerObjTrans, null, null);
        this.throwScript = base.GetComponent<ThrownItem>();
        this.spriteSorter = this.spriteRenderer.transform.GetComponent<SortSpriteLayer>();
    }

    public override void Start()
    {
        // Player data is fetched first because later steps in Start read playerData.outfitName.
        this.playerData = GameDataManager.gameData.GetPlayerData(this.playerID);

        if (this.degenAtkInfo == null)
        {
            // Built only once per player, so a later Start reuses the existing attack info.
            this.degenAtkInfo = AttackInfo.GetInfo(this, "Enemy", "DegenStatus", 1, false);
        }
        if (GameController.coopOn)
        {
            this.degenStopwatch.SetDelay(0.4f);
        }
        base.Start();
        this.InitData();
        this.InitFSM();
        this.InitSkills();
        // The wallets are static, so every Player's Start replaces them for all players. Gold and
        // debt start at 0, and platinum comes from the saved balance.
        Player.goldWallet = new GoldWallet(0);
        Player.goldDebtWallet = new GoldWallet(0);
        Player.platWallet = new PlatWallet(GameDataManager.gameData.GetPlatinumBalance());
        this.stats = new PlayerEndStats();
        this.spawnGhostOnDeath = true;
        this.lineOfSightLayerMask = ChaosCollisions.layerAllWall;
        // A controller is claimed only if none was assigned before Start.
        if (this.inputDevice == null)
        {
            this.inputDevice = InputController.ClaimFreeController(this);
        }
        this.cameraLockTransform = base.transform.Find("CameraLockPosition");
        this.hurtBoxObj = base.transform.Find("AllyHurtBox").gameObject;
        this.attackOriginTrans = base.transform.Find("PlayerAttackOrigin");
        this.targetLine = base.transform.Find("TargetLine").GetComponent<TargetLine>();
        this.leftHandTransform = base.transform.Find("LeftHand");
        this.rightHandTransform = base.transform.Find("RightHand");
        this.dashTrails = base.transform.Find("DashTrails").gameObject;
        // The HUD is parented to the player's container, and its death menu is found inside it and
        // hidden until needed.
        this.hud = UnityEngine.Object.Instantiate(Player.PlayerHUDPrefab, this.playerObjTrans).GetComponent<PlayerHUD>();
        this.hud.parentPlayer = base.gameObject;
        this.fall.playerHUD = this.hud;
        this.deathMenu = this.hud.transform.Find("PlayerDeathMenu").gameObject;
        this.deathMenuItems = this.deathMenu.GetComponentsInChildren<UnityEngine.UI.Graphic>();
        this.deathMenu.SetActive(false);
        this.lowerHUD = GameUI.ClaimLowerHUD(this);
        this.statusBar = PlayerStatusBar.ClaimPlayerStatusBar(this);
        this.overheadPrompt = Globals.ChaosInst<OverheadPrompt>(OverheadPrompt.Prefab, this.playerObjTrans, null, null);
        this.overheadPrompt.name = "PlayerOverheadPrompt" + this.playerID.ToString();
        // Reads inputDevice.inputScheme, so this depends on the device set above.
        this.overheadPrompt.Initialize(base.transform, this.inputDevice.inputScheme, 2.75f, 0f);
        this.throwScript.spriteTrans = this.spriteRenderer.transform;
        this.throwScript.floorContact = this.floorContact;
        this.newItemNoticeUI = Globals.ChaosInst<NewItemNoticeUI>(NewItemNoticeUI.Prefab, this.playerObjTrans, null, null);
        this.newItemNoticeUI.parentTrans = base.transform;
        this.overdriveEffects = Globals.ChaosInst<OverdriveEffects>(OverdriveEffects.Prefab, this.playerObjTrans, null, null);
        // The aura colour is the cape colour brightened 1.6 times per channel with alpha 0.5; for
        // example, (0.5, 0.25, 0.1) gives (0.8, 0.4, 0.16, 0.5).
        this.overdriveEffects.Initialize(new Color(this.capeColor.r * 1.6f, this.capeColor.g * 1.6f, this.capeColor.b * 1.6f, 0.5f), base.transform, this.spriteMaterial);
        this.dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, this.playerObjTrans, null, null);
        this.dustEmitter.Initialize(base.transform);
        // Unlike the other spawned objects, the emote emitter is parented to the player itself,
        // 2.25 units above it.
        this.emoteEmitter = Globals.ChaosInst<EmoteEmitter>(EmoteEmitter.Prefab, base.transform, (base.transform.position + Vector3.up * 2.25f), null);
        this.spriteTrail = Globals.ChaosInst<SpriteTrail>(SpriteTrail.Prefab, this.playerObjTrans, null, null);
        this.spriteTrail.InitRenderers(this.spriteRenderer);
        this.spriteTrail.Toggle(false);
        this.playerMinimapPortrait = Globals.ChaosInst<PlayerMinimapPortrait>(PlayerMinimapPortrait.Prefab, this.playerObjTrans, PlayerMinimapPortrait.Prefab.transform.position, null);
        this.playerMinimapPortrait.Initialize(base.transform, this.capeColor);
        this.RegisterPlayer();
        this.floorContact.SetActive(true);
        this.lastCheckpoint = this.myOrigin;

        // In the museum scene, it equips the default outfit, gives the starting item and adds a
        // true modifier to the health's deathProof stat. In PvP, it tries the saved outfit, falls
        // back to default and clears the inventory. Otherwise, it tries the saved outfit with the
        // same fallback and gives the designated item.
        if (Globals.IsMuseum)
        {
            this.EquipOutfit("default");
            this.GiveDesignatedItem(Globals.startingItemID);
            this.health.deathProof.AddMod(new BoolVarStatMod("tutorial", true, 10));
        }
        else if (Globals.IsPvPScene)
        {
            if (!this.EquipOutfit(this.playerData.outfitName))
            {
                this.EquipOutfit("default");
            }

            this.inventory.ClearInventory(false, false, false, false);
        }
        else
        {
            if (!this.EquipOutfit(this.playerData.outfitName))
            {
                this.EquipOutfit("default");
            }

            this.GiveDesignatedItem(string.Empty);
        }

        this.health.RestoreHealth(1, false, false, true, false);
        this.Show();
    }

    /// <summary>
    /// The Contains checks keep repeated calls from adding the player twice to either list.
    /// </summary>
    public void RegisterPlayer()
    {
        if (!GameController.players.Contains(base.gameObject))
        {
            GameController.players.Add(base.gameObject);
        }
        if (!GameController.allies.Contains(base.gameObject))
        {
            GameController.allies.Add(base.gameObject);
        }
    }

    /// <summary>
    /// Regen and overdrive run before the base Entity update, and degeneration and emotes run after
    /// it, all in the same frame.
    /// </summary>
    public override void Update()
    {
        HandleHealthRegen();
        HandleOverdrive();
        base.Update();
        HandleHealthDegen();
        HandleEmote();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // Forwards the physics step to the current FSM state, which relies on the fsm created by
        // InitFSM in Start.
        this.fsm.currentState.FixedUpdate();
    }

    private void HandleEmote()
    {
        // Emotes need a non-null input device, no cooldown running, a living player and Right
        // Control held. The keys are read straight from the keyboard whatever the device's scheme.
        if (this.inputDevice == null
           || this.emoteStopwatch.IsRunning
           || this.IsDead
           || !UnityEngine.Input.GetKey(KeyCode.RightControl))
            return;

        // Keys 1 to 9 map to indices 0 to 8 and key 0 maps to 9; only the first matching key in
        // the chain fires each frame.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1))
            this.ShowEmote(0);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha2))
            this.ShowEmote(1);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha3))
            this.ShowEmote(2);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha4))
            this.ShowEmote(3);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha5))
            this.ShowEmote(4);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha6))
            this.ShowEmote(5);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha7))
            this.ShowEmote(6);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha8))
            this.ShowEmote(7);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha9))
            this.ShowEmote(8);
        else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha0))
            this.ShowEmote(9);
    }

    private void ShowEmote(int givenIndex)
    {
        // The cooldown starts first. The index selects an effect (First) and a sound list (Second,
        // from which one is picked at random); an index outside emoteTupleArray throws.
        this.emoteStopwatch.IsRunning = true;
        this.emoteEmitter.Emit(
            emoteTupleArray[givenIndex].First,
            null,
            this.emoteEmitter.transform.position,
            this.emoteOverride,
            null,
            0f,
            null,
            this.emoteEmitter.transform
        );
        SoundManager.PlayAudio(
            emoteTupleArray[givenIndex].Second.GetRandomValue(),
            1f,
            false,
            -1f,
            -1f
        );

    }

    // degens health while the setting is enabled
    private void HandleHealthDegen()
    {
        if (!this.degenHealth.CurrentValue)
        {
            return;
        }

        // Nothing happens while the game timer is paused or the previous tick's interval is still
        // running.
        if (GameController.pauseTimer || this.degenStopwatch.IsRunning)
        {
            return;
        }

        // The stopwatch restarts before the health check, so ticks keep their spacing even when no
        // damage is dealt. Damage is never applied while health is 1 or less.
        this.degenStopwatch.IsRunning = true;

        if (this.health.CurrentHealthValue <= 1)
        {
            return;
        }

        this.health.TakeDamage(this.degenAtkInfo, null, true);
    }

    private void HandleHealthRegen()
    {
        // if regen isn't enabled, need to do a cleanup check!
        if (!this.regenEnabled || this.regenCompleted || this.IsDead || this.health.CurrentHealthValue >= this.health.healthStat.ModifiedValue)
        {
            // Stops any lingering regen effect when regen is off, the cycle has finished, the
            // player is dead or health is full.
            if (this.regenEffect != null)
            {
                this.regenEffect.Stop();
                this.regenEffect = null;
            }
            return;
        }

        // The first frame of a cycle begins the stopwatch with regenDelay, regenInterval and the
        // missing health as an int; for example, a max of 100 with 60 current passes 40.
        if (!this.regenStarted)
        {
            this.regenStarted = true;
            this.regenStopwatchID = ChaosStopwatch.Begin(this.regenDelay, true, this.regenInterval, (int) (this.health.healthStat.ModifiedValue - this.health.healthStat.CurrentValue));
            this.regenAudioInterval = 0;
        }
        // On each Ready tick, health rises by 1 unless it is already full, which ends the cycle;
        // every fifth tick (5, 10, 15 and so on) plays the regen sound. Done also ends the cycle.
        switch (ChaosStopwatch.CheckInterval(this.regenStopwatchID, true))
        {
            case StopwatchState.Ready:
                if (this.health.HealthPercentage >= 1f)
                {
                    ChaosStopwatch.Stop(this.regenStopwatchID);
                    this.OnRegenCompleted();
                }
                else
                {
                    // Writes straight to the health stat's current value rather than going through
                    // a heal call.
                    this.health.healthStat.CurrentValue += 1;
                    this.regenAudioInterval += 1;
                    if (this.regenAudioInterval % 5 == 0)
                    {
                        SoundManager.PlayAudio("HealRegen", 1f, false, -1f, -1f);
                    }
                }

                // The start sound and effects play on the first Ready tick of each cycle;
                // StopRegenEvent clears the flag so they play again next cycle.
                if (!this.regenEffectPlayed)
                {
                    this.regenEffectPlayed = true;
                    SoundManager.PlayAudio("Heal", 1f, false, -1f, -1f);
                    UnityEngine.GameObject.Instantiate(HealthPowerup.EffectPrefab, base.transform.position, Quaternion.identity, base.transform);
                    this.regenEffect = PoolManager.GetPoolItem<ParticleEffect>("RegenEffect");
                    this.regenEffect.followTransform = base.transform;
                    this.regenEffect.Play(40f);
                }
                break;
            case StopwatchState.Done:
                this.OnRegenCompleted();
                break;
        }
    }

    /// <summary>
    /// Setting regenCompleted makes HandleHealthRegen return early until StopRegenEvent or a regen
    /// stat change clears it.
    /// </summary>
    private void OnRegenCompleted()
    {
        if (this.regenEffect != null)
        {
            this.regenEffect.Stop();
            this.regenEffect = null;
        }
        this.regenCompleted = true;
        SoundManager.PlayAudio("FullHealth", 1f, false, -1f, -1f);
        UnityEngine.GameObject.Instantiate(HealthPowerup.EffectPrefab, base.transform.position, Quaternion.identity, base.transform);
    }

    /// <summary>
    /// The optional parameters let this match the takeDamage handler signature and still be called
    /// with no arguments. Any damage clears the flags, so the next frame begins a fresh 8 second
    /// wait.
    /// </summary>
    public void StopRegenEvent(AttackInfo info = null, Entity ent = null)
    {
        if (!this.regenEnabled)
        {
            return;
        }

        this.regenStarted = false;
        this.regenCompleted = false;
        this.regenEffectPlayed = false;
        ChaosStopwatch.Stop(this.regenStopwatchID);

        if (this.regenEffect != null)
        {
            this.regenEffect.Stop();
            this.regenEffect = null;
        }
    }

    /// <summary>
    /// On, the light takes the cape colour at intensity 4; off, it returns to white at the
    /// intensity saved in InitComponents. currentLightIntensity tracks whichever applies.
    /// </summary>
    public void ToggleOverdriveEffects(bool status)
    {
        if (status)
        {
            this.playerLight.color = this.capeColor;
            this.playerLight.intensity = 4f;
            this.currentLightIntensity = this.playerLight.intensity;
        }
        else
        {
            this.playerLight.color = Color.white;
            this.playerLight.intensity = this.initLightIntensity;
            this.currentLightIntensity = this.playerLight.intensity;
        }
        this.overdriveEffects.ToggleAura(status);
        this.spriteTrail.Toggle(status);
    }

    public void AnnounceOverdriveEvent(bool ready, bool timedOut = false)
    {
        // Invoking a null delegate throws, so the event is raised only when at least one handler
        // is subscribed.
        if (this.overdriveEventHandlers != null)
        {
            this.overdriveEventHandlers(ready, timedOut);
        }
    }
}
