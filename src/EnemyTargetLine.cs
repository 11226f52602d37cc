/*
 * Colours an enemy's target line by the progress of the skill stopwatch in skillTimerID. The line
 * fades in as red, flashes between red and white near the end, and turns solid red just before the
 * cast. Update recomputes the colour each frame and writes it to both ends of the line.
 */
using UnityEngine;

public class EnemyTargetLine : TargetLine
{
    public int skillTimerID = -1;

    public float flashThreshold = 0.85f;
    public float solidRedThreshold = 0.9f;
    public float flashInterval = 0.018f;
    public float maxOpacity = 0.6f;

    bool setColor0 = true;

    internal static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/UI/EnemyTargetLine.prefab");
            }
            return _prefab;
        }
    }

    // LineRenderer doesn't do gradients so well across multiple points.
    ChaosQuickStopwatch flashTimer;
    public Color curColor;
    public Color lineColor0;
    public Color lineColor1;

    protected override void Awake()
    {
        base.Awake();

        // Outer
        lineColor0 = new Color(0.8f, 0f, 0f, 0f);
        // Inner
        lineColor1 = new Color(1f, 1f, 1f, 0.75f);
        curColor = lineColor0;
    }

    void Start()
    {
        line.SetColors(curColor, curColor);
    }

    void Update()
    {
        // -1 means no skill timer is attached, so the line keeps its last colour.
        if (skillTimerID == -1)
        {
            return;
        }


        // With maxOpacity 0.6, the red line has alpha 0.3 at 0.5 progress. From 0.8 it flashes
        // every flashInterval seconds, and from 0.9 it is opaque red.
        float timePercentage = ChaosStopwatch.GetTimePercentage(skillTimerID);
        // Flash red/white when almost time to cast
        if (timePercentage >= 0.9f)
        {
            curColor = lineColor0;
            curColor.a = 1;
        }
        else if (timePercentage >= 0.8f)
        {
            if (flashTimer == null)
            {
                flashTimer = new ChaosQuickStopwatch(flashInterval);
                flashTimer.IsRunning = true;
                curColor.a = 1;
            }
            else if (!flashTimer.IsRunning)
            {
                // Each time the flash timer runs out, the colours swap and a fresh timer starts.
                // The line alternates between opaque red and the white inner colour at alpha 0.75.
                if (setColor0)
                {
                    curColor = lineColor0;
                    curColor.a = 1;
                    setColor0 = false;
                }
                else
                {
                    setColor0 = true;
                    curColor = lineColor1;
                }
                flashTimer = new ChaosQuickStopwatch(flashInterval);
                flashTimer.IsRunning = true;
            }
        }
        // Appear over the duration of the timer
        else
        {
            curColor.a = maxOpacity * timePercentage;
        }

        line.SetColors(curColor, curColor);
    }
}
