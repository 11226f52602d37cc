/*
 * A health bar attached to one enemy through Claim. It turns itself off through Release once the
 * enemy or its health is gone. Each frame it sets the main fill to the health percentage and the
 * shield fill to the shield percentage. A second "hurt" fill trails behind the health after
 * damage. After FadeIn, a one-second fill-in animation overrides both health fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loaded on first access and cached in a static field shared by every instance.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/EnemyHealthBar.prefab"));
        }
    }

    private Text enemyNameText;
    private Image HPBarFill;
    private Image HPBarHurtFill;
    private Image shieldBarFill;

    private Enemy enemy;
    public float hurtFillSpeed;
    public float healthUpdateDelayTime = 0.4f;
    private int healthDelayStopwatchID = -1;

    private float prevHealth;
    private float currentHealth;
    private float changingHealth;
    private bool isHealthChanging;

    // UI fade
    private Graphic[] _allGraphics = null;
    Graphic[] AllGraphics
    {
        get
        {
            if (_allGraphics == null)
            {
                // Gathered once on first use; graphics added later are not included.
                _allGraphics = GetComponentsInChildren<Graphic>();
            }
            return _allGraphics;
        }
    }

    // For filling in seconds
    private float fadeInTime;
    private float fillInTime;
    private float fillInTimer;
    private float fillAmount;
    private bool fillingIn;

    void Awake()
    {
        enemyNameText = transform.Find("EnemyName").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, enemyNameText);
        HPBarFill = transform.Find("HealthBarFill").GetComponent<Image>();
        HPBarHurtFill = transform.Find("HealthBarHurtFill").GetComponent<Image>();
        shieldBarFill = transform.Find("ShieldBarFill").GetComponent<Image>();
    }

    void Update()
    {
        if(enemy == null || enemy.health == null)
        {
            Release();
            return;
        }

        HandleHealth();
        HandleShield();
        // Runs after HandleHealth, so while filling in its values replace the health fills set
        // this frame.
        HandleFillIn();
    }

    private void Release()
    {
        Reset();
        gameObject.SetActive(false);
    }

    private void Reset()
    {
        enemy = null;
        isHealthChanging = false;
        changingHealth = 0f;
        currentHealth = 0f;
        prevHealth = 0f;
        HPBarFill.fillAmount = 0;
        HPBarHurtFill.fillAmount = 0;
        shieldBarFill.fillAmount = 0;
        fillingIn = false;
        fadeInTime = 0.5f;
        fillInTime = 1;
        // The timer starts full, so the next fill-in runs for the whole fillInTime.
        fillInTimer = fillInTime;
    }

    public void Claim(Enemy enemy)
    {
        Reset();
        this.enemy = enemy;
        gameObject.SetActive(true);
    }

    public void FadeIn()
    {
        if(gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

        // UI fade for all elements
        foreach (Graphic graphicComp in AllGraphics)
        {
            graphicComp.canvasRenderer.SetAlpha(0.01f);
            graphicComp.enabled = true;
            graphicComp.CrossFadeAlpha(1f, 0.25f, false);
        }
        fillingIn = true;
    }
    private void HandleFillIn()
    {
        if(fillingIn == false)
        {
            return;
        }

        // Once the timer runs out, the fills are left to HandleHealth.
        if(fillInTimer <= 0f)
        {
            fillingIn = false;
            return;
        }

        fillInTimer -= Time.deltaTime;
        // Example: fillInTime 1, timer down to 0.75 after 0.25 s, gives a fill of 0.25.
        fillAmount = 1f - fillInTimer / fillInTime;

        HPBarFill.fillAmount = fillAmount;
        HPBarHurtFill.fillAmount = fillAmount;
    }

    private void HandleHealth()
    {
        currentHealth = enemy.health.healthStat.CurrentValue;

        // A drop in health counts as a hit; rises and unchanged health skip this.
        if (currentHealth < prevHealth)
        {
            // If Check reports true for the previous delay stopwatch, the trailing value restarts
            // from the health before this hit. Either way a new delay is started. After Claim both
            // values are 0, so the hurt fill stays empty until this branch copies a health value
            // in.
            if (ChaosStopwatch.Check(healthDelayStopwatchID))
            {
                changingHealth = prevHealth;
            }

            healthDelayStopwatchID = ChaosStopwatch.Begin(healthUpdateDelayTime);
        }

        // Drains toward the current health at hurtFillSpeed per second whatever the stopwatch
        // says. The last step may land up to one frame's amount below it.
        changingHealth -= changingHealth > currentHealth ? Time.deltaTime * hurtFillSpeed : 0;
        prevHealth = currentHealth;

        HPBarFill.fillAmount = enemy.health.HealthPercentage;
        // Scaled by the modified maximum: trailing 80 of 100 gives a fill of 0.8.
        HPBarHurtFill.fillAmount = changingHealth / enemy.health.healthStat.ModifiedValue;
    }

    private void HandleShield()
    {
        shieldBarFill.fillAmount = enemy.health.ShieldPercentage;
    }

    public void SetName(string givenName)
    {
        enemyNameText.text = givenName;
    }
}
