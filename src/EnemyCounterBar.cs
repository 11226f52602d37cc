/*
 * Drives three skull icons from the share of enemies defeated in the level. Each frame the highest
 * still-enabled skull drains between two thresholds. Crossing a threshold plays "Disable" on that
 * skull. The new enabled states, last skull first, then go to the current mini-boss altar and
 * activation circle. Loading a non-tier scene resets and hides the bar. A generated level resets
 * and shows it, then skips one frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EnemyCounterBar : MonoBehaviour
{
    public static readonly int maxSkulls = 3;
    /// <summary>
    /// Cumulative defeated fractions that disable one skull each, in order; needs maxSkulls
    /// entries, since currentDisableIndex indexes it while below skullEnabledArray.Length.
    /// </summary>
    private readonly float[] skullDisableThreshold = { 0.3f, 0.6f, 0.9f };
    private MiniBossAltar miniBossAltar;
    private MiniBossActivationCircle miniBossActivationCircle;
    /// <summary>
    /// Highest index of a still-enabled skull, or -1 when none; skulls are disabled from the last
    /// index down to 0.
    /// </summary>
    int lastActiveSkull = -1;
    private bool hidden;
    private Animator[] skullAnimArray;
    private Image[] skullImageArray;
    private bool[] skullEnabledArray;
    private int currentDisableIndex;
    private bool skullAltered;
    /// <summary>
    /// Lower end of the current drain segment: 0 before the first threshold, then the last
    /// threshold crossed.
    /// </summary>
    private float thresholdMin;
    /// <summary>
    /// Set on level generation so the first Update after the reset does nothing.
    /// </summary>
    private bool skipFrame;
    void Awake()
    {
        skullAnimArray = new Animator[maxSkulls];
        skullEnabledArray = new bool[maxSkulls];
        skullImageArray = new Image[maxSkulls];

        for (int i = 0; i < maxSkulls; i++)
        {
            skullAnimArray[i] = transform.Find("EnemyCounterBarSkull" + i).GetComponent<Animator>();
            skullEnabledArray[i] = true;
            skullImageArray[i] = skullAnimArray[i].transform.Find("Skull").GetComponent<Image>();
            skullImageArray[i].fillAmount = 1f;
        }

        SceneManager.sceneLoaded += OnSceneLoaded;
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGenerated;
    }

    void Update()
    {
        if(hidden)
        {
            return;
        }

        if(skipFrame)
        {
            skipFrame = false;
            return;
        }

        // Recomputed every frame; only a threshold crossed this frame makes the states go out.
        skullAltered = false;

        lastActiveSkull = -1;
        for (int i = 0; i < maxSkulls; i++)
        {
            if(skullEnabledArray[i])
            {
                lastActiveSkull = i;
            }
        }

        // At most one threshold is handled per frame, so a jump past several disables the
        // remaining skulls on the following frames, one per frame.
        if(currentDisableIndex < skullEnabledArray.Length && Level.EnemyDefeatedPercentage >= skullDisableThreshold[currentDisableIndex])
        {
            skullAnimArray[lastActiveSkull].Play("Disable", -1, 0);
            skullEnabledArray[lastActiveSkull] = false;
            skullAltered = true;
            skullImageArray[lastActiveSkull].fillAmount = 1f;
            thresholdMin = skullDisableThreshold[currentDisableIndex];
            currentDisableIndex++;
            // Cleared so the fill step below leaves the skull just disabled at full fill this
            // frame.
            lastActiveSkull = -1;
        }

        // Once all three are disabled this stays -1, so currentDisableIndex at 3 is never used as
        // an index below.
        if (lastActiveSkull != -1)
        {
            if(thresholdMin == 0f)
            {
                // First segment, scaled from 0: at 0.15 defeated against a threshold of 0.3, the
                // fill is 1 - 0.5 = 0.5.
                skullImageArray[lastActiveSkull].fillAmount = 1f - (Level.EnemyDefeatedPercentage / skullDisableThreshold[currentDisableIndex]);
            }
            else
            {
                // Later segments use the gap between thresholds: at 0.45 between 0.3 and 0.6,
                // InverseLerp gives 0.5, so the fill is 0.5.
                skullImageArray[lastActiveSkull].fillAmount = 1f - Mathf.InverseLerp(thresholdMin, skullDisableThreshold[currentDisableIndex], Level.EnemyDefeatedPercentage);
            }
        }

        if (skullAltered)
        {
            // Cloned before reversing so skullEnabledArray keeps its own order; receivers get the
            // last skull's state first.
            bool[] reversedSkullEnabledStates = (bool[])skullEnabledArray.Clone();
            System.Array.Reverse(reversedSkullEnabledStates);
            if (MiniBossAltar.currentMiniBossAltar != null)
            {
                MiniBossAltar.currentMiniBossAltar.SetSkullStates(reversedSkullEnabledStates);
            }
            if (MiniBossActivationCircle.currentMiniBossActivationCircle != null)
            {
                MiniBossActivationCircle.currentMiniBossActivationCircle.SetSkullStates(reversedSkullEnabledStates);
            }
        }
    }

    private void Hide()
    {
        if(hidden)
        {
            return;
        }

        hidden = true;
        gameObject.SetActive(false);
    }

    private void Show()
    {
        if(hidden == false)
        {
            return;
        }

        hidden = false;
        gameObject.SetActive(true);
    }

    private void Reset()
    {
        for (int i = 0; i < maxSkulls; i++)
        {
            skullEnabledArray[i] = true;
            // Animations restart only while the bar is shown; a hidden bar only gets its state and
            // fills restored.
            if(hidden == false)
            {
                skullAnimArray[i].Play("Enabled", -1, 0);
            }
            skullImageArray[i].fillAmount = 1f;
        }
        thresholdMin = 0f;
        currentDisableIndex = 0;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        if(NextLevelLoader.InTierScene(scene.name) == false)
        {
            Reset();
            Hide();
        }
        // Remove then add keeps exactly one subscription, even though Awake already subscribed.
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGenerated;
    }

    void OnLevelGenerated()
    {
        Reset();
        Show();
        // The first Update after the reset is skipped.
        skipFrame = true;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
    }
}
