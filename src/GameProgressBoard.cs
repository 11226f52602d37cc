/*
 * Draws a progress map made of a start circle, per-tier level markers and boss circles, and a
 * final boss circle, with one or two player pieces that move from the stage just cleared to the
 * next one. Start builds the pieces, the lookup tables keyed by tier name and the empty ordered
 * arrays. InitializeTierOrders then fills stagesInOrder and dimmersInOrder for the current mode
 * and tier sequence. SetPlayerPiece reads GameController's tier and stage counts to place the
 * pieces, dim passed stages and start MovePlayerPiece, which sets pieceFinishedMoving when done.
 * Enable and Disable run these steps in order and fade every child graphic in or out.
 */
using Rewired.Dev;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameProgressBoard : MonoBehaviour
{
    /// <summary>
    /// Each tier has one boss circle and two level markers in the scene. Each one has a dimmer
    /// Image whose color darkens the stage once it is passed.
    /// </summary>
    public RectTransform iceBossCircle;
    public RectTransform iceLevel0;
    public RectTransform iceLevel1;
    public Image iceBossDimmer;
    public Image iceLevel0Dimmer;
    public Image iceLevel1Dimmer;
    public RectTransform fireBossCircle;
    public RectTransform fireLevel0;
    public RectTransform fireLevel1;
    public Image fireBossDimmer;
    public Image fireLevel0Dimmer;
    public Image fireLevel1Dimmer;
    public RectTransform earthBossCircle;
    public RectTransform earthLevel0;
    public RectTransform earthLevel1;
    public Image earthBossDimmer;
    public Image earthLevel0Dimmer;
    public Image earthLevel1Dimmer;
    public RectTransform airBossCircle;
    public RectTransform airLevel0;
    public RectTransform airLevel1;
    public Image airBossDimmer;
    public Image airLevel0Dimmer;
    public Image airLevel1Dimmer;
    public RectTransform lightningBossCircle;
    public RectTransform lightningLevel0;
    public RectTransform lightningLevel1;
    public Image lightningBossDimmer;
    public Image lightningLevel0Dimmer;
    public Image lightningLevel1Dimmer;
    public RectTransform finalBossCircle;
    public Image finalBossDimmer;
    public RectTransform startCircle;
    public Image startCircleDimmer;

    public RectTransform p1Piece;
    public RectTransform p2Piece;
    public Animator p1PieceAnim;
    public Animator p2PieceAnim;

    public Image p1PieceCrown;
    public Image p2PieceCrown;

    public Image p1PieceImage;
    public Image p2PieceImage;

    /// <summary>
    /// Anchored positions for boss circles, indexed by tier number. bossRushStagePositions replaces
    /// stagePositions in boss rush mode, and the chosen array needs an entry for every tier that
    /// InitializeTierOrders lays out.
    /// </summary>
    public Vector2[] stagePositions;
    public Vector2[] bossRushStagePositions;

    /// <summary>
    /// Active layout sizes, set by SetModeVars. There are 3 stages per tier normally (two levels
    /// plus the boss) and 2 in boss rush; the tier count comes from GameController.MaxTierCount.
    /// </summary>
    private int curMaxStagesPerTier = 3;
    private int curMaxTierCount = 3;

    /// <summary>
    /// Lookup tables keyed by tier scene name and built in Start, so InitializeTierOrders can pick
    /// the objects for whichever tier NextLevelLoader reports.
    /// </summary>
    private Dictionary<string, Image[]> levelDimmers;
    private Dictionary<string, RectTransform[]> levelMarkers;
    private Dictionary<string, RectTransform> bossCircles;
    private Dictionary<string, Image> bossDimmers;

    private Vector2[] curStagePositions;

    /// <summary>
    /// Board slots in play order: index 0 is the start circle, then each tier's stages ending in
    /// its boss, then the final boss at curFinalStageIndex. dimmersInOrder runs parallel to
    /// stagesInOrder.
    /// </summary>
    private RectTransform[] stagesInOrder;
    private RectTransform[] bossesInOrder;
    private Image[] dimmersInOrder;
    /// <summary>
    /// Set only at the end of Start; InitializeTierOrders returns without doing anything before
    /// that.
    /// </summary>
    private bool initializationReady = false;

    /// <summary>
    /// Becomes true 0.25 seconds after the pieces land; Enable and SetPlayerPiece clear it.
    /// </summary>
    public bool pieceFinishedMoving;

    public bool visible = false;

    /// <summary>
    /// Upper bounds that size the ordered arrays: 6 tiers of 3 stages plus the start and final
    /// slots gives 20. A GameController.MaxTierCount above 6 would index past them.
    /// </summary>
    private const int AbsMaxStagesPerTier = 3; 
    private const int AbsMaxTierCount = 6; 

    /// <summary>
    /// Dimmer color for a passed stage: black at 0.66 alpha laid over the marker.
    /// </summary>
    private static UnityEngine.Color disabledColor = new UnityEngine.Color(0, 0, 0, 0.66f);
    /// <summary>
    /// Dimmer color for a stage not yet passed: fully transparent, so the marker shows unchanged.
    /// </summary>
    private static UnityEngine.Color defaultColor = new UnityEngine.Color(1, 1, 1, 0);

    /// <summary>
    /// Every Graphic under this object, gathered in Start after the pieces are created, so fades
    /// include the pieces too.
    /// </summary>
    private Graphic[] graphicComps;

    /// <summary>
    /// Index 0 shifts player 1's piece and index 1 shifts player 2's, placing the two co-op pieces
    /// apart on the same stage.
    /// </summary>
    public Vector2[] coopPieceOffset = { new Vector2(15, -15f), new Vector2(-15f, 15) };

    /// <summary>
    /// World positions of the move in progress, set by SetPlayerPiece and read by MovePlayerPiece;
    /// z is dropped.
    /// </summary>
    private Vector2 startPos;
    private Vector2 endPos;

    private static GameObject _gamePiecePrefab;
    public static GameObject GamePiecePrefab
    {
        get
        {
            // Loaded from the asset bundle on first use and cached for every board. A destroyed
            // cached prefab compares equal to null under Unity's rules and is loaded again.
            if (_gamePiecePrefab == null)
            {
                _gamePiecePrefab = ChaosBundle.Get("Assets/Prefabs/UI/PlayerGamePiece.prefab");
            }
            return _gamePiecePrefab;
        }
    }

    /// <summary>
    /// Set by InitializeTierOrders. The slot count is tiers × stages per tier + 2, and the final
    /// boss sits in the last slot.
    /// </summary>
    private int curFinalStageIndex;
    private int curTotalStageCount;


    void Start()
    {
        // The arrays are sized once for the largest layout. InitializeTierOrders reuses them for
        // smaller layouts and leaves the slots beyond the current one unused.
        stagesInOrder = new RectTransform[AbsMaxTierCount * AbsMaxStagesPerTier + 2];
        bossesInOrder = new RectTransform[AbsMaxTierCount];
        dimmersInOrder = new Image[stagesInOrder.Length];
        stagesInOrder[0] = startCircle;
        dimmersInOrder[0] = startCircleDimmer;

        // Player 2's piece is created first, so player 1's comes later among the children and is
        // drawn over it.
        p2Piece = Globals.ChaosInst<RectTransform>(GamePiecePrefab, transform);
        p1Piece = Globals.ChaosInst<RectTransform>(GamePiecePrefab, transform);
        p1Piece.gameObject.name = "P1Piece";
        p2Piece.gameObject.name = "P2Piece";

        p1PieceImage = p1Piece.Find("PlayerPieceBase/PlayerImage").GetComponent<Image>();
        p2PieceImage = p2Piece.Find("PlayerPieceBase/PlayerImage").GetComponent<Image>();

        p1PieceCrown = p1Piece.Find("PlayerPieceBase/CrownImage").GetComponent<Image>();
        p2PieceCrown = p2Piece.Find("PlayerPieceBase/CrownImage").GetComponent<Image>();

        p1PieceAnim = p1Piece.GetComponent<Animator>();
        p2PieceAnim = p2Piece.GetComponent<Animator>();

        // Each piece gets its own material copy, so SetPlayerColors can set a palette index per
        // player without changing the shared material.
        p1PieceImage.material = new Material(p1PieceImage.material);
        p2PieceImage.material = new Material(p2PieceImage.material);

        graphicComps = GetComponentsInChildren<Graphic>();


        levelMarkers = new Dictionary<string, RectTransform[]>()
        {
            { "Ice", new[] { iceLevel0, iceLevel1 } },
            { "Earth", new[] { earthLevel0, earthLevel1 } },
            { "Fire", new[] { fireLevel0, fireLevel1 } },
            { "Air", new[] { airLevel0, airLevel1 } },
            { "Lightning", new[] { lightningLevel0, lightningLevel1 } }
        };

        levelDimmers = new Dictionary<string, Image[]>()
        {
            { "Ice", new[] { iceLevel0Dimmer, iceLevel1Dimmer } },
            { "Earth", new[] { earthLevel0Dimmer, earthLevel1Dimmer } },
            { "Fire", new[] { fireLevel0Dimmer, fireLevel1Dimmer } },
            { "Air", new[] { airLevel0Dimmer, airLevel1Dimmer } },
            { "Lightning", new[] { lightningLevel0Dimmer, lightningLevel1Dimmer } }
        };

        bossCircles = new Dictionary<string, RectTransform>()
        {
            { "Ice", iceBossCircle },
            { "Earth", earthBossCircle },
            { "Fire", fireBossCircle },
            { "Air", airBossCircle },
            { "Lightning", lightningBossCircle }
        };

        bossDimmers = new Dictionary<string, Image>()
        {
            { "Ice", iceBossDimmer },
            { "Earth", earthBossDimmer },
            { "Fire", fireBossDimmer },
            { "Air", airBossDimmer },
            { "Lightning", lightningBossDimmer }
        };

        // A duration of 0 hides every graphic at once; the board stays invisible until Enable
        // fades it in.
        ToggleFade(fadeIn: false, duration: 0);
        HideRegularStages();
        initializationReady = true;
    }


    public void SetPlayerPiece()
    {
        // Board index of the stage just cleared, with stageCount clamped to
        // 0..curMaxStagesPerTier. Example: in normal mode, tierCount 1 and stageCount 2 give 1*3 +
        // 2 = 5. The piece starts on slot 5 (tier 1's second level) and moves to slot 6 (its
        // boss).
        var progress = (GameController.tierCount * curMaxStagesPerTier) + Mathf.Clamp(GameController.stageCount, 0, curMaxStagesPerTier);

        p1PieceCrown.enabled = false;
        p2PieceCrown.enabled = false;

        // In single player the second piece is sent to its Hidden state; in co-op it is set back
        // to Idle.
        if (!GameController.coopOn)
        {
            p2PieceAnim.Play("Hidden", -1, 0);
        }
        else
        {
            p2PieceAnim.Play("Idle", -1, 0);
            if (progress > 0 && !Level.isBossRushMode)
            {
                // Crowns show only in co-op after the first stage and outside boss rush. A
                // player1Wins of 0 crowns both pieces, 1 crowns player 1 and -1 crowns player 2;
                // any other value leaves both off from the reset above.
                switch (GameController.levelSummary.player1Wins)
                {
                    case 0:
                        p1PieceCrown.enabled = true;
                        p2PieceCrown.enabled = true;
                        break;
                    case 1:
                        p1PieceCrown.enabled = true;
                        p2PieceCrown.enabled = false;
                        break;
                    case -1:
                        p1PieceCrown.enabled = false;
                        p2PieceCrown.enabled = true;
                        break;
                }
            }
        }

        pieceFinishedMoving = false;

        // Progress 0 after at least one loop means the piece is coming back from the final boss,
        // so it starts there instead of on the start circle.
        if ((progress == 0) && (GameController.loopCount > 0))
        {
            p1Piece.position = stagesInOrder[curFinalStageIndex].position;
        }
        else
        {
            p1Piece.position = stagesInOrder[progress].position;
        }


        if (GameController.coopOn)
        {
            // Player 2 starts at its co-op offset. Player 1 stays on the stage centre until
            // MovePlayerPiece applies its own offset.
            p2Piece.position = p1Piece.position + (Vector3)coopPieceOffset[1];
            p2PieceAnim.Play("Idle");
        }

        p1PieceAnim.Play("Idle");

        // Dims every slot before progress and clears the rest, stopping short of the final slot.
        // Example: progress 5 dims slots 0–4 and clears slot 5 up to curTotalStageCount − 2; slot
        // 5 is then faded by MovePlayerPiece.
        for (int stageNum = 0; stageNum < curTotalStageCount - 1; stageNum++)
        {
            if (stageNum <= progress - 1)
            {
                dimmersInOrder[stageNum].color = disabledColor;
            }
            else
            {
                dimmersInOrder[stageNum].color = defaultColor;
            }
        }


        startPos = p1Piece.position;
        // The target is the next slot in play order, e.g. slot 6 when progress is 5.
        endPos = stagesInOrder[progress + 1].position;

        StartCoroutine(MovePlayerPiece(progress));
    }

    /// <summary>
    /// Moves the pieces from startPos to endPos over a 1.5 stopwatch while fading the dimmer of the
    /// stage being left, then sets pieceFinishedMoving.
    /// </summary>
    IEnumerator MovePlayerPiece(int stageIndex)
    {
        // Holds until a 0.25 stopwatch stops running before moving, checking once per frame.
        ChaosQuickStopwatch delayStopWatch = new ChaosQuickStopwatch(0.25f);
        delayStopWatch.IsRunning = true;
        while (delayStopWatch.IsRunning)
        {
            yield return null;
        }

        // Skips the bounce when coming back from the final boss after a loop; the pieces still
        // slide.
        if (stageIndex != 0 || GameController.loopCount == 0)
        {
            // A random normalized start time puts each piece at a different point in the bounce
            // clip.
            p1PieceAnim.Play("Bounce", -1, UnityEngine.Random.value);
            if (GameController.coopOn)
            {
                p2PieceAnim.Play("Bounce", -1, UnityEngine.Random.value);
            }
        }

        bool p1PieceLanded = false;

        ChaosQuickStopwatch pieceStopWatch = new ChaosQuickStopwatch(1.5f);
        pieceStopWatch.IsRunning = true;
        while (pieceStopWatch.IsRunning)
        {
            if (GameController.coopOn)
            {
                p2Piece.position = Vector2.Lerp(startPos + coopPieceOffset[1], endPos + coopPieceOffset[1], pieceStopWatch.TimePercentage);

                if (!p1PieceLanded)
                {
                    // Player 1 runs 0.33 ahead of player 2 on the same path. Once TimePercentage
                    // reaches 0.67 the sum hits 1, so player 1 plays Land and is no longer moved
                    // while player 2 finishes.
                    var reducedTimePercentage = pieceStopWatch.TimePercentage + .33f;
                    if (reducedTimePercentage >= 1)
                    {
                        p1PieceAnim.Play("Land", -1, 0);
                        p1PieceLanded = true;
                    }
                    else
                    {
                        p1Piece.position = Vector2.Lerp(startPos + coopPieceOffset[0], endPos + coopPieceOffset[0], reducedTimePercentage);
                    }
                }
            }
            else
            {
                p1Piece.position = Vector2.Lerp(startPos, endPos, pieceStopWatch.TimePercentage);
            }
            // The stage being left fades from defaultColor to disabledColor in step with the move.
            dimmersInOrder[stageIndex].color = Color.Lerp(defaultColor, disabledColor, pieceStopWatch.TimePercentage);

            yield return null;
        }

        // Snaps the pieces onto their exact end positions. In co-op only player 2 plays Land here,
        // because player 1 already landed inside the loop.
        if (GameController.coopOn)
        {
            p1Piece.position = endPos + coopPieceOffset[0];
            p2Piece.position = endPos + coopPieceOffset[1];
            p2PieceAnim.Play("Land", -1, 0);
        }
        else
        {
            p1PieceAnim.Play("Land", -1, 0);
            p1Piece.position = endPos;
        }

        dimmersInOrder[stageIndex].color = disabledColor;

        // A short pause after landing before setting the flag that other code polls.
        yield return new WaitForSeconds(0.25f);

        pieceFinishedMoving = true;
    }

    /// <summary>
    /// Picks the stage count per tier and the position array for the current mode;
    /// InitializeTierOrders calls it before any layout math.
    /// </summary>
    private void SetModeVars()
    {
        if (Level.isBossRushMode)
        {
            curMaxStagesPerTier = 2;
            curStagePositions = bossRushStagePositions;
        }
        else
        {
            curMaxStagesPerTier = 3;
            curStagePositions = stagePositions;
        }

        curMaxTierCount = GameController.MaxTierCount;
    }

    public void InitializeTierOrders()
    {
        if (!initializationReady)
        {
            return;
        }

        SetModeVars();

        HideRegularStages();

        // Example: 3 tiers in normal mode give 3*3 + 2 = 11 slots, with the final boss at slot 10.
        // In boss rush the same 3 tiers give 3*2 + 2 = 8 slots, with the final boss at slot 7.
        curTotalStageCount = (curMaxTierCount * curMaxStagesPerTier) + 2;
        curFinalStageIndex = curTotalStageCount - 1;
        stagesInOrder[curFinalStageIndex] = finalBossCircle;
        dimmersInOrder[curFinalStageIndex] = finalBossDimmer;

        string nextTierName = null;
        int tierNum = 0;
        // i is each tier's first slot: 1, 4 and 7 in normal mode, or 1, 3 and 5 in boss rush.
        // tierNum turns it back into 0, 1 and 2.
        for (int i = 1; i < curTotalStageCount - 1; i += curMaxStagesPerTier) 
        {
            tierNum = (i - 1) / curMaxStagesPerTier;
            nextTierName = NextLevelLoader.GetCurrentTierScene(tierNum);

            // Boss circles are always repositioned but only switched on while visible, because
            // HideRegularStages hid them all first.
            switch (nextTierName)
            {
                case "Ice":
                    if (visible)
                        iceBossCircle.gameObject.SetActive(true);
                    iceBossCircle.anchoredPosition = curStagePositions[tierNum];
                    break;
                case "Earth":
                    if (visible)
                        earthBossCircle.gameObject.SetActive(true);
                    earthBossCircle.anchoredPosition = curStagePositions[tierNum];
                    break;
                case "Fire":
                    if (visible)
                        fireBossCircle.gameObject.SetActive(true);
                    fireBossCircle.anchoredPosition = curStagePositions[tierNum];
                    break;
                case "Air":
                    if (visible)
                        airBossCircle.gameObject.SetActive(true);
                    airBossCircle.anchoredPosition = curStagePositions[tierNum];
                    break;
                case "Lightning":
                    if (visible)
                        lightningBossCircle.gameObject.SetActive(true);
                    lightningBossCircle.anchoredPosition = curStagePositions[tierNum];
                    break;
            }

            // A tier name outside the five keys makes these lookups throw KeyNotFoundException.
            var dimmers = levelDimmers[nextTierName];
            var markers = levelMarkers[nextTierName];
            var boss = bossCircles[nextTierName];
            var bossDimmer = bossDimmers[nextTierName];

            // Fills the tier's level slots from the last marker backwards. In normal mode k starts
            // at 1, so level1 goes to slot i+1 and level0 to slot i. In boss rush k starts at 0,
            // so level1 takes slot i and level0 is hidden.
            for (int j = dimmers.Length - 1, k = curMaxStagesPerTier - 2; j >= 0; j--, k--)
            {
                if (k >= 0)
                {
                    dimmersInOrder[i + k] = dimmers[j];
                    stagesInOrder[i + k] = markers[j];
                    dimmers[j].gameObject.SetActive(true);
                    markers[j].gameObject.SetActive(true);
                }
                else
                {
                    dimmers[j].gameObject.SetActive(false);
                    markers[j].gameObject.SetActive(false);
                }
            }

            // The boss always takes the tier's last slot, e.g. slot 6 for the tier starting at
            // slot 4 in normal mode.
            dimmersInOrder[i + (curMaxStagesPerTier - 1)] = bossDimmer;
            stagesInOrder[i + (curMaxStagesPerTier - 1)] = boss;

            bossesInOrder[tierNum] = boss;
        }
    }

    /// <summary>
    /// Fades the alpha of every graphic gathered in Start, so it needs Start to have run.
    /// CrossFadeAlpha acts on rendered alpha separately from the dimmer colors, and it follows
    /// Time.timeScale because ignoreTimeScale is false.
    /// </summary>
    public void ToggleFade(bool fadeIn = true, float duration = 0.25f)
    {
        foreach (var graphic in graphicComps)
        {
            graphic.CrossFadeAlpha(fadeIn ? 1 : 0, duration, false);
        }
    }

    public void SetPlayerColors()
    {
        foreach (var player in GameController.activePlayers)
        {
            // Player ID 0 colors the first piece; any other ID colors the second.
            if (player.playerID == 0)
            {
                p1PieceImage.material.SetFloat("_PaletteIndex", player.outfitColorIndex);
            }
            else
            {
                p2PieceImage.material.SetFloat("_PaletteIndex", player.outfitColorIndex);
            }
        }
    }

    /// <summary>
    /// Only the five tier boss circles are hidden; the level markers, start circle and final boss
    /// circle keep their state.
    /// </summary>
    public void HideRegularStages()
    {
        iceBossCircle.gameObject.SetActive(false);
        fireBossCircle.gameObject.SetActive(false);
        airBossCircle.gameObject.SetActive(false);
        earthBossCircle.gameObject.SetActive(false);
        lightningBossCircle.gameObject.SetActive(false);
    }

    /// <summary>
    /// The order matters: visible is set first so InitializeTierOrders shows the boss circles, and
    /// the layout must exist before SetPlayerPiece reads stagesInOrder.
    /// </summary>
    public void Enable()
    {
        visible = true;
        InitializeTierOrders();
        SetPlayerColors();
        ToggleFade();
        pieceFinishedMoving = false;
        SetPlayerPiece();
    }

    /// <summary>
    /// Hides the boss circles and fades the board out over the default 0.25.
    /// </summary>
    public void Disable()
    {
        visible = false;
        HideRegularStages();
        ToggleFade(false);
    }
}
