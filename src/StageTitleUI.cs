/*
 * Shows one on-screen stage title or number announcement driven by an Animator, kept alive across
 * scene loads as a single shared instance. Callers use Announce or the victory, combo and fight
 * presets, which start the Announcement coroutine; it styles the text, underline and outlines,
 * plays the Announce or AnnounceNumber state, then holds the animation in place until a duration
 * stopwatch ends. Overlapping coroutines share the announcementInProgress flag: a new one clears
 * it and waits three frames so the older one leaves its loops before the new one takes over.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;
using System.Collections;

public class StageTitleUI : MonoBehaviour
{
    private Text stageTitleText;
    private Image stageTitleUnderline;
    public Outline stageTitleOutline;
    public Outline underlineOutline;
    public Animator anim;
    public Canvas canvas;
    public Text numberText;

    /// <summary>
    /// Last non-number announcement text; number-mode announcements leave it unchanged, and Awake
    /// resets it to empty.
    /// </summary>
    public static string stageTitle;
    public static Color redOutlineColor = new Color(.4f, .1f, .1f, .9f);
    public static Color yellowOutlineColor = new Color(.6f, .41f, .2f, 1f);
    public static Color yellowColor = new Color(.93f, .85f, .4f, 1f);
    public static Vector3 thickLineScale = new Vector3(1, 5, 1);
    public static Vector3 thickLongLineScale = new Vector3(1.15f, 5, 1);
    public static Vector3 longLineScale = new Vector3(1.35f, 1.2f, 1);
    public static Vector3 slightlyLongLineScale = new Vector3(1.15f, 1.2f, 1);

    /// <summary>
    /// Cleared by a newer announcement to make a running coroutine stop, and cleared by a coroutine
    /// when it finishes.
    /// </summary>
    private bool announcementInProgress = false;
    /// <summary>
    /// Captured once in Start so each announcement offsets the underline from the same base instead
    /// of adding to the previous shift.
    /// </summary>
    private Vector2 ogUnderlinePos;
    private static StageTitleUI instance = null;
    /// <summary>
    /// Underline drop at the large-font threshold, scaled up linearly for bigger fonts.
    /// </summary>
    public static float largeFontLineOffset = 20f;

    private void Awake()
    {
        // A duplicate instance destroys itself and returns before it can register text refs or
        // survive scene loads.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        stageTitleText = transform.Find("StageTitle").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, stageTitleText);
        stageTitleUnderline = transform.Find("Underline").GetComponent<Image>();
        stageTitle = string.Empty;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        ogUnderlinePos = stageTitleUnderline.rectTransform.anchoredPosition;
    }

    public bool AnimIsPlaying(float threshold = 1f)
    {
        // Negates AnimPlayed(threshold) from the animator extensions.
        return !anim.AnimPlayed(threshold);
    }

    public void StopAnnounce()
    {
        // Only resets the animator; the flag is untouched, so a coroutine still in its hold loop
        // keeps replaying Announce until its stopwatch ends.
        anim.Play("Idle");
    }

    public void Announce(
        string announceText,
        float duration = 0f,
        int fontSize = 60,
        Color? textColor = null,
        Color? lineColor = null,
        bool showUnderline = true,
        float animSpeed = 1f,
        float startingFrame = 0f,
        bool numberMode = false,
        Color? outlineColor = null,
        Vector3? lineScale = null,
        Color? underlineOutlineColor = null,
        float delayTime = 0f)
    {
        // Only the exact empty string is ignored; any other text starts a coroutine.
        if (announceText == string.Empty)
        {
            return;
        }

        StartCoroutine(Announcement(
            announceText, duration, fontSize, textColor, lineColor,
            showUnderline, animSpeed, startingFrame, numberMode,
            outlineColor, lineScale, underlineOutlineColor, delayTime));
    }

    private IEnumerator Announcement(
        string announceText,
        float duration,
        int fontSize,
        Color? textColor,
        Color? lineColor,
        bool showUnderline,
        float animSpeed,
        float startingFrame,
        bool numberMode,
        Color? outlineColor,
        Vector3? lineScale,
        Color? underlineOutlineColor,
        float delayTime = 0f)
    {
        // delay this announcement before starting
        if (delayTime > 0f)
        {
            // The delay runs before the in-progress check, so a delayed announcement takes over
            // whatever is playing when the delay ends.
            yield return new WaitForSeconds(delayTime);
        }

        int durationStopwatchID = -1;
        // Clearing the flag makes the older coroutine exit its wait and hold loops on its next
        // frame; three frames give it time to do so before this one sets the flag again.
        if (announcementInProgress)
        {
            announcementInProgress = false;
            for (int i = 0; i < 3; i++)
            {
                yield return null;
            }
        }
        announcementInProgress = true;
        // Resetting to Idle and yielding one frame puts the animator in a known state before the
        // new styling is applied.
        anim.Play("Idle");
        yield return null;

        // load and set up the animation state
        anim.speed = animSpeed;
        Text textToMod = stageTitleText;
        if (numberMode)
        {
            // Number mode writes to numberText and never changes stageTitle.
            textToMod = numberText;
        }
        else
        {
            stageTitle = announceText;
        }
        textToMod.text = announceText;
        textToMod.fontSize = TextManager.GetAdjustedFontSize(fontSize);
        textToMod.color = textColor == null ? Color.white : (Color)textColor;
        stageTitleUnderline.color = lineColor == null ? Color.white : (Color)lineColor;
        // The underline is hidden in number mode whatever showUnderline says.
        stageTitleUnderline.enabled = showUnderline && !numberMode;
        // Example with a multiplier of 1: fontSize 180 meets the 90 threshold, so the underline
        // moves 20 * 180 / 90 = 40 units below its original position; fontSize 60 restores the
        // original position.
        if (textToMod.fontSize >= (90f * TextManager.CurrentFontSizeMultiplier))
        {
            stageTitleUnderline.rectTransform.anchoredPosition = new Vector2(
                ogUnderlinePos.x,
                ogUnderlinePos.y -
                ((largeFontLineOffset * textToMod.fontSize) / (90f * TextManager.CurrentFontSizeMultiplier)));
        }
        else
        {
            stageTitleUnderline.rectTransform.anchoredPosition = ogUnderlinePos;
        }
        if (lineScale == null)
        {
            stageTitleUnderline.rectTransform.localScale = Vector3.one;
        }
        else
        {
            stageTitleUnderline.rectTransform.localScale = (Vector3)lineScale;
        }
        // A null outline colour becomes Color.clear, which leaves the outline transparent.
        if (outlineColor == null)
        {
            stageTitleOutline.effectColor = Color.clear;
        }
        else
        {
            stageTitleOutline.effectColor = (Color)outlineColor;
        }
        if (underlineOutlineColor == null)
        {
            underlineOutline.effectColor = Color.clear;
        }
        else
        {
            underlineOutline.effectColor = (Color)underlineOutlineColor;
        }

        // play announcement
        if (announcementInProgress)
        {
            durationStopwatchID = ChaosStopwatch.Begin(duration);
            if (numberMode)
            {
                anim.Play("AnnounceNumber", -1, startingFrame);
            }
            else
            {
                anim.Play("Announce", -1, startingFrame);
            }
            yield return null;
        }
        // Lets the animation advance until GetAnimTime reaches 0.3 before the hold phase starts.
        while (announcementInProgress && anim.GetAnimTime() < .3f)
        {
            yield return null;
        }

        // freeze in place if wait time
        while (announcementInProgress && !ChaosStopwatch.Check(durationStopwatchID))
        {
            anim.Play("Announce", -1, .55f);
            yield return null;
        }
        // Clearing the flag at the end means the next announcement starts without the three-frame
        // wait.
        announcementInProgress = false;
    }

    public void AnnounceVictory(string textOverride = null)
    {
        // Plays for 1 second at size 120 in yellow, starting halfway into the animation.
        string announceString = textOverride == null ? TextManager.GetUIText("bossRoom-victory") : textOverride;
        Announce(announceString, 1f, 120,
            yellowColor, yellowColor,
            true, 1f, .5f, false,
            yellowOutlineColor, slightlyLongLineScale, yellowOutlineColor);

        // Three confetti bursts: 24 particles that follow the camera transform, plus 8 each at 2.5
        // units left and right of the camera.
        ConfettiEffect effect = PoolManager.GetPoolItem<ConfettiEffect>();
        effect.reqFollowTrans = true;
        effect.Emit(24,
            GameController.cameraController.cameraWorldTrans.position,
            ParticleEffectOverrides.LocalSpaceOverride, null, .1f, null,
            GameController.cameraController.cameraWorldTrans);
        effect = PoolManager.GetPoolItem<ConfettiEffect>();
        effect.Emit(8,
            GameController.cameraController.cameraWorldTrans.position - (Vector3.right * 2.5f),
            ParticleEffectOverrides.LocalSpaceOverride, null, .1f);
        effect = PoolManager.GetPoolItem<ConfettiEffect>();
        effect.Emit(8,
            GameController.cameraController.cameraWorldTrans.position + (Vector3.right * 2.5f),
            ParticleEffectOverrides.LocalSpaceOverride, null, .1f);
    }

    public void AnnounceCombo(int comboCount = 99)
    {
        // For example, comboCount 12 shows "12" followed by the localized combo suffix.
        string announceString = comboCount.ToString() +
            TextManager.GetUIText("bossRoom-comboAnnounce");
        Announce(announceString, .75f, 60,
            Color.red, Globals.chaosRed,
            true, 1f, 0f, false, redOutlineColor);
    }

    public void AnnounceFight(string textOverride = null)
    {
        string announceString = textOverride == null ? TextManager.GetUIText("bossRoom-fight") : textOverride;

        // Uses duration 0, animation speed 1.75 and size 180; at a multiplier of 1 that size also
        // drops the underline 40 units.
        Announce(announceString, 0f, 180,
            Color.red, Color.red,
            true, 1.75f, 0f, false,
            redOutlineColor, thickLineScale, redOutlineColor);
    }
}
