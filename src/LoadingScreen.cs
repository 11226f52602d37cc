/*
 * Drives the persistent loading overlay between scenes and returns control to players when a load
 * ends. Enable shows the canvas, hides the mouse, records the current level, stage and tier, and
 * sets the static loading flag. FadeOut plays the exit animation but waits while the progress
 * board piece is still moving. Disable then finishes the load depending on the scene: it releases
 * players at once, or teleports them together and lets Update wait for the teleport effect.
 * StopLoading clears the flag and raises loadCompleteEventHandlers only if the level, stage or
 * tier changed since Enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public class LoadingScreen : MonoBehaviour
{
    static LoadingScreen instance = null;
    public static LoadingScreen Instance { get { return instance; } }

    /// <summary>
    /// Static so other code can read it; while it is true, Update closes the pause menu each frame.
    /// </summary>
    public static bool loading;

    /// <summary>
    /// A duplicate destroys itself before any lookups, so only the first instance's references are
    /// used.
    /// </summary>
    private void Awake()
	{
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        bgOverlay = transform.Find("BlackOverlay").gameObject;
        progressText = transform.Find("BlackOverlay/Progress").GetComponent<Text>();
        promptText = transform.Find("BlackOverlay/Prompt").GetComponent<Text>();
        canvas = GetComponent<Canvas>();
        anim = GetComponent<Animator>();
        gameProgressBoard = transform.Find("GameProgress").GetComponent<GameProgressBoard>();
        loopCounterText = transform.Find("GameProgress/StartCircle/LoopCounter/Text").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, progressText);
        TextManager.AddUIRef(string.Empty, promptText);
        TextManager.AddUIRef(string.Empty, loopCounterText);

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Calls Disable once at start-up, so the canvas begins hidden and the first scene goes through
    /// the same entry logic.
    /// </summary>
    void Start()
    {
        Disable();
    }

    void Update()
    {
        if (loading && GameUI.pauseMenu.paused)
            GameUI.TogglePause();

        // A FadeOut that was deferred runs as soon as the board piece stops moving, and that frame
        // does nothing else.
        if (fadeOutQueued && gameProgressBoard.pieceFinishedMoving)
        {
            fadeOutQueued = false;
            FadeOut();
            return;
        }
        else if (useFlickering)
        {
            // Flicker alternates the prompt's alpha between 1 and 0.6, toggling each time the
            // stopwatch reports fadeTime has passed.
            if (ChaosStopwatch.Check(fadeStopwatchID))
            {
                fadeStopwatchID = ChaosStopwatch.Begin(fadeTime);
                promptText.CrossFadeAlpha(promptFadeIn ? 1 : 0.6f, 0.25f, true);
                promptFadeIn = !promptFadeIn;
            }
        }

        // Set by Disable after teleporting. One frame is skipped before the effect is checked. The
        // wait ends once the effect is gone, has played or has stopped, but only if players exist;
        // then the stage is announced, loading stops, and players are unpaused and shown.
        if (waitingForTPAnim)
        {
            if (!tpFrameSkipped)
            {
                tpFrameSkipped = true;
                return;
            }

            if (tpEffect == null || tpEffect.anim.AnimPlayed() || !tpEffect.playing)
            {              
                if (GameController.activePlayers.Length > 0)
                {                    
                    AnnounceStage();
                    waitingForTPAnim = false;
                    StopLoading();
                    tpFrameSkipped = false;
                    tpEffect = null;
                    GameController.PauseAllPlayers(false);
                    foreach (Player player in GameController.activePlayers)
                    {
                        player.Show();
                    }
                }
            }
        }
    }

    public void SetProgressText(string txt)
    {
        progressText.text = txt;
    }

    public void SetPromptText(string txt)
    {
        promptText.text = txt;
    }

    /// <summary>
    /// StopLoading compares against the values recorded here. Mouse visibility is remembered so
    /// FadeOut shows the cursor again only if Enable hid it.
    /// </summary>
    public void Enable(bool gameProgressMode = false)
    {
        canvas.enabled = true;

        waitingForTPAnim = false;
        tpFrameSkipped = false;
        bgOverlay.SetActive(true);
        anim.Play("Enabled", -1, 0);

        if (gameProgressMode)
            gameProgressBoard.Enable();

        if (!GameController.mouseCursor.Hidden)
        {
            mouseWasVisible = true;
            GameController.mouseCursor.Hide();
        }
        else
        {
            mouseWasVisible = false;
        }

        prevLevelName = Application.loadedLevelName;
        prevStageCount = GameController.stageCount;
        prevTierCount = GameController.tierCount;

        loopCounterText.enabled = true;
        // Shows the loop number, counted from one, only after the first loop, e.g. loopCount 2
        // shows x3 and loopCount 0 shows nothing.
        loopCounterText.text = GameController.loopCount > 0 ? "x" + (GameController.loopCount + 1) : string.Empty;
        loading = true;
    }

    /// <summary>
    /// levelName holds whatever Disable or AnnounceStage last recorded, so handlers fire only when
    /// the level, stage or tier actually changed.
    /// </summary>
    public void StopLoading()
    {
        loading = false;

        if (prevLevelName != levelName || prevStageCount != GameController.stageCount || prevTierCount != GameController.tierCount)
        {
            if (loadCompleteEventHandlers != null)
                loadCompleteEventHandlers();
        }
    }

    public delegate void LoadCompleteEvent();

    public LoadCompleteEvent loadCompleteEventHandlers;

    public GameProgressBoard gameProgressBoard;
    bool fadeOutQueued = false;

    bool promptFadeIn = false;
    bool useFlickering = false;

    float fadeTime = 0.5f;
    int fadeStopwatchID = -1;

    bool mouseWasVisible;
    /// <summary>
    /// When set, the next Disable only hides the screen and ends loading, skipping teleports and
    /// announcements; the flag then clears itself.
    /// </summary>
    [HideInInspector]
    public bool queueDisableOnly = false;

    bool waitingForTPAnim = false;
    bool tpFrameSkipped = false;
    AnimEffect tpEffect;

    string prevLevelName;
    int prevStageCount;
    int prevTierCount;

    string levelName;
    
	/// <summary>
	/// If deferred, Update calls this again later, so callers need not retry.
	/// </summary>
	public void FadeOut()
	{
        if ((gameProgressBoard.visible && !gameProgressBoard.pieceFinishedMoving))
        {
            fadeOutQueued = true;
            return;
        }
        anim.Play("FadeOut", -1, 0);

        gameProgressBoard.Disable();

        SetProgressText(string.Empty);
        loopCounterText.enabled = false;

        if (mouseWasVisible)
        {
            GameController.mouseCursor.Show();
            mouseWasVisible = false;
        }
    }

    void AnnounceStage()
    {
        // Tier scenes announce the stage title; among other scenes only Hub and Tutorial get a
        // localized title announcement.
        if (NextLevelLoader.InTierScene())
        {
            GameController.stageTitleUI.Announce(GameController.StageTitle, 0, 60, null, null, true, 1, 0, false, null, null, null, 0.2f);
        }
        else
        {
            levelName = Application.loadedLevelName;
            if (levelName == "Hub" || levelName == "Tutorial")
                GameController.stageTitleUI.Announce(TextManager.GetUIText("stageTitle-" + levelName), 0, 60, null, null, true, 1, 0, false, null, null, null, 0.0f);
        }
    }

    /// <summary>
    /// Some scenes exit early: Credits and PlayerRoomTutorial just end loading, while PvPArena also
    /// releases and shows players immediately.
    /// </summary>
    public void Disable()
	{
        canvas.enabled = false;
        bgOverlay.SetActive(false);
        if (queueDisableOnly)
        {
            queueDisableOnly = false;
            StopLoading();
            return;
        }

        levelName = Application.loadedLevelName;
        if (levelName == "Credits" || levelName == "PlayerRoomTutorial")
        {
            StopLoading();
            return;
        }

        if (levelName == "PvPArena")
        {
            StopLoading();
            GameController.PauseAllPlayers(false);
            foreach (Player player in GameController.activePlayers)
            {
                player.Show();
            }
            return;
        }


        // The first player gets the teleport effect at their position, and each later player
        // teleports to that first player's ID. Any player at all makes Update wait for the effect.
        int prevPlayerID = -1;
        foreach (Player player in GameController.activePlayers)
        {
            if (prevPlayerID == -1)
            {
                prevPlayerID = player.playerID;
                tpEffect = PoolManager.GetPoolItem<AnimEffect>("TeleportEffect");
                tpEffect.Play(player.transform.position);
            }
            else
            {
                player.TeleportToPartner(prevPlayerID);
            }

            waitingForTPAnim = true;
        }

        // In Tutorial with no players, loading ends now but the wait flag is still set, so Update
        // keeps waiting until players exist before announcing and releasing them.
        if (Application.loadedLevelName == "Tutorial" && GameController.activePlayers.Length == 0)
        {
            StopLoading();
            waitingForTPAnim = true;
        }

        // With no teleport to wait for, loading ends and the stage is announced right away.
        if (!waitingForTPAnim)
        {
            StopLoading();

            AnnounceStage();
        }        
    }

    GameObject bgOverlay;
    Text progressText;
    Text promptText;
    Canvas canvas;
    Animator anim;
    Text loopCounterText;
}
