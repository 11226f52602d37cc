/*
 * Runs a pay-to-play slot machine. A dialog choice pays the gold cost, and InitRoll then decides
 * all three results up front. Update reveals one reel each time the shared stopwatch expires, then
 * plays "Stop" and shows the result dialog. After one more wait it pays out on a triple match and
 * disables the machine. rollCounter, rollComplete, isRolling and rollStopwatchID are shared
 * between these steps, so InitRoll must run before Update can step through a roll.
 */
#region
using UnityEngine;
using System.Collections.Generic;
#endregion

public class SlotsNpc : Npc {
    #region Consts
    /// <summary>
    /// Sizes every per-reel array, and Awake expects child objects "RollSprite0" through
    /// "RollSprite2" to match it.
    /// </summary>
    private const int rollCount = 3;
    #endregion

    #region Private Fields
    // roll
    private int rollCounter = 0;
    private RollType[] rollResults = new RollType[rollCount];
    SpriteRenderer[] rollSpriteRenderers = new SpriteRenderer[rollCount];
    /// <summary>
    /// Indexed by rollCounter, so the first revealed reel plays "Roll3" and the last plays "Roll1".
    /// </summary>
    private string[] rollAnimNames = {
        "Roll3",
        "Roll2",
        "Roll1"
    };
    /// <summary>
    /// Used only when the first two reels match: the wait after each reveal, where the third entry
    /// is the pause before "Stop" plays.
    /// </summary>
    private float[] rollDelay = {
        0.5f,
        0.5f,
        1.0f
    };
    private int rollStopwatchID = 0;
    private int costToRoll = 25;
    /// <summary>
    /// Probability that the second reel is forced to copy the first, applied after the random draw.
    /// </summary>
    private float chanceToMatchTwo = 0.5f;
    private bool matchTwo = false;

    private bool isRolling = false;
    /// <summary>
    /// Splits the end of a roll into two passes: the first plays "Stop" and starts stopWaitTime,
    /// the second pays out.
    /// </summary>
    private bool rollComplete = false;
    private float stopWaitTime = 1.25f;
    private enum RollType {
        Gold,
        Health,
        Skill,
        Item,
        Jackpot
    }
    /// <summary>
    /// Random.Range picks uniformly from this list, so each type has a one-in-five base chance per
    /// reel.
    /// </summary>
    private List<RollType> rollTypeList = new List<RollType>{
        RollType.Gold,
        RollType.Health,
        RollType.Skill,
        RollType.Item,
        RollType.Jackpot
    };
    private int rollTypeListCount;
    #endregion

    #region Public Fields
    public Sprite goldSprite;
    public Sprite healthSprite;
    public Sprite skillSprite;
    public Sprite itemSprite;
    public Sprite jackpotSprite;
    Dictionary<RollType, Sprite> rollSpriteDict;
    private bool prizeWon;
    private RollType prizeType;
    /// <summary>
    /// Passed to DisplayDialog to choose the result line: 2 for a win, 3 or 4 for a pair, 5 or 6
    /// otherwise.
    /// </summary>
    private int dialogOverrideVal;
    #endregion

    #region Messagesd
    public override void Awake() {
        base.Awake();
        for (int i = 0; i < rollCount; i ++) {
            // Each reel's renderer comes from its numbered child, so a missing child breaks Awake.
            rollSpriteRenderers[i] = transform.Find("RollSprite" + i).GetComponent<SpriteRenderer>();
        }
        // Built in Awake so the inspector-assigned sprites are available when Update reveals a
        // result.
        rollSpriteDict = new Dictionary<RollType, Sprite> {
            {
                RollType.Gold,
                goldSprite
            },
            {
                RollType.Health,
                healthSprite
            },
            {
                RollType.Skill,
                skillSprite
            },
            {
                RollType.Item,
                itemSprite
            },
            {
                RollType.Jackpot,
                jackpotSprite
            }
        };
    }
    #endregion

    #region Overrides
    public override void Start() {
        base.Start();
        // Cached because Random.Range's integer upper bound is exclusive, so all five types
        // (indices 0 to 4) can be drawn.
        rollTypeListCount = rollTypeList.Count;
    }

    public override void Update() {
        // Normal NPC handling is suspended during a roll unless playerLeavingDialog is set, which
        // lets the dialog close.
        if (!isRolling || playerLeavingDialog) {
            base.Update();
        }
        if (isRolling && ChaosStopwatch.Check(rollStopwatchID)) {
            if (rollCounter >= rollCount) {
                // First pass after all three reels are shown.
                if (!rollComplete) {
                    rollComplete = true;
                    rollStopwatchID = ChaosStopwatch.Begin(stopWaitTime, false);
                    anim.Play("Stop");
                    // The result dialog opens only if no other dialog is running.
                    if (!DialogManager.dialogInProgress) {
                        GameUI.dialogManager.DisplayDialog(myDialogID, dialogOverrideVal);
                    }
                } else {
                    // Second pass, reached after stopWaitTime (1.25s).
                    isRolling = false;
                    anim.Play("Idle");
                    if (prizeWon) {
                        SpawnReward(prizeType);
                    }
                    if (DialogManager.currentDialogID == myDialogID) {
                        GameUI.dialogManager.ResetDialog(myDialogID);
                        GameUI.dialogManager.Deactivate();
                    }
                }
            } else {
                // With a pair the reveals wait 0.5s, 0.5s, then 1.0s before "Stop". Without a pair
                // every wait is 0.5s.
                rollStopwatchID = ChaosStopwatch.Begin(matchTwo ? rollDelay[rollCounter] : 0.5f, false);
                anim.Play(rollAnimNames[rollCounter]);
                // Shows the precomputed result; SetRollResults cleared these sprites so the reels
                // start blank.
                rollSpriteRenderers[rollCounter].sprite = rollSpriteDict[rollResults[rollCounter]];
                rollCounter ++;
            }
        }
    }

    public override void InteractEvent() {
        anim.Play("Idle");
    }

    public override bool HandleConditionalInteraction() {
        // Dialog index 1 tries to buy a roll and index 2 only leaves; with too little gold, index
        // 1 does nothing.
        switch (DialogManager.dialogDict[myDialogID].CurrentIndex) {
            case 1:
                if (Player.goldWallet.balance >= costToRoll) {
                    Player.goldWallet.Withdraw(costToRoll);
                    player.stats.ModifyValue(PlayerEndStats.Stat.Spent, costToRoll);
                    SoundManager.PlayAudio("MenuBuy");
                    InitRoll();
                    // Setting this lets base.Update keep running during the roll, so the dialog
                    // can close.
                    playerLeavingDialog = true;
                    RunData.miscSlotsRoomFound = true;
                }
                break;
            case 2:
                playerLeavingDialog = true;
                break;
        }
        // Every path returns false.
        return false;
    }

    public override void OnTriggerStay2D(Collider2D col) {
        // Blocks new interactions while the reels spin.
        if (!isRolling) {
            base.OnTriggerStay2D(col);
        }
    }

    public override void SpawnCompassTrigger() {
        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.SlotsRoom, transform.position, transform);
    }
    #endregion

    #region Methods
    private void InitRoll() {
        rollCounter = 0;
        isRolling = true;
        rollComplete = false;
        SetRollResults();
    }

    /// <summary>
    /// Decides the whole outcome before any reel is shown.
    /// </summary>
    private void SetRollResults() {
        // find new rolls
        for (int i = 0; i < rollCount; i ++) {
            // Integer Random.Range excludes its maximum, giving indices 0 to 4.
            rollResults[i] = rollTypeList[Random.Range(0, rollTypeListCount)];
            rollSpriteRenderers[i].sprite = null;
        }
        // Example: a draw of Gold, Skill, Gold becomes Gold, Gold, Gold when Random.value is below
        // 0.5, which is a win.
        if (Random.value < chanceToMatchTwo) {
            rollResults[1] = rollResults[0];
        }
        // Also true when the random draw already matched without the forced copy.
        matchTwo = rollResults[1] == rollResults[0];
        prizeWon = rollResults[0] == rollResults[1] && rollResults[0] == rollResults[2];
        if (prizeWon) {
            prizeType = rollResults[0];
            dialogOverrideVal = 2;
        } else {
            // A nested ternary with a coin flip at each level: a pair gives 3 or 4, no match gives
            // 5 or 6.
            dialogOverrideVal = matchTwo ? Globals.RandBool ? 3 : 4 : Globals.RandBool ? 5 : 6;
        }
    }

    /// <summary>
    /// Drops loot by type, plays effects, and deactivates the machine so it pays out once.
    /// </summary>
    private void SpawnReward(RollType givenType) {
        Vector2 pos = transform.position;
        switch (givenType) {
            case RollType.Gold:
                LootManager.DropGold(pos, 300);
                break;
            case RollType.Health:
                LootManager.DropHealth(pos, 5);
                break;
            case RollType.Skill:
                LootManager.DropSkill(pos, 1, string.Empty, 0f, 0f, null, false, true);
                break;
            case RollType.Item:
                LootManager.DropItem(pos, 2);
                break;
            // The Jackpot gives less gold and health than the single-type prizes, plus either a
            // skill or an item on a coin flip.
            case RollType.Jackpot:
                LootManager.DropGold(pos, 100);
                LootManager.DropHealth(pos, 1);
                if (Globals.RandBool) {
                    LootManager.DropSkill(pos, 1, string.Empty, 0f, 0f, null, false, false);
                } else {
                    LootManager.DropItem(pos, 1);
                }
                break;
        }
        SoundManager.PlayAudioWithDistance("TreasureFare", pos);
        PoolManager.GetPoolItem<ConfettiEffect>().Emit(75, (Vector3)pos);
        Globals.ChaosInst<Explosion>(ChaosBundle.Get("Assets/Prefabs/Effects/Explosion.prefab"), transform.parent, (Vector3)pos).Explode(1f);
        // Hides the machine after the payout so it cannot be rolled again.
        gameObject.SetActive(false);
    }
    #endregion
}
