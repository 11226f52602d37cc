/*
 * Shows floating health bars on ordinary enemies that touch a trigger collider. When an enemy
 * collider with one of the two Globals names enters the trigger, it takes a pooled HealthBar,
 * binds it to the enemy's transform and health, and shows it. Every scene load turns the collider
 * off. Update turns it back on only once NextLevelLoader reports a tier scene. The enabled flag,
 * set from EnemyHPBars, stops that from happening.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EnemyHPBarActivator : MonoBehaviour
{
    /// <summary>
    /// Loaded from the bundle on the first read of Prefab and reused after that.
    /// </summary>
    static GameObject _prefab;
    EnemyHPBarActivator instance;
    public Collider2D collider2D;
    bool enableOnNextFrame;
    bool enabled = true;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
                _prefab = ChaosBundle.Get("Assets/Prefabs/Items/EnemyHPBarActivator.prefab");
            return _prefab;
        }
    }

    public EnemyHPBarActivator Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void Toggle(bool enable = true)
    {
        collider2D.enabled = enable;
    }

    void Start()
    {
        if (enabled && NextLevelLoader.InTierScene())
            Toggle();

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        Toggle(false);
        // Update picks this flag up and turns the collider back on only when InTierScene is true.
        enableOnNextFrame = true;
    }

	public void Update ()
    {
        if (!enabled)
            return;

		if (enableOnNextFrame && NextLevelLoader.InTierScene())
        {
            Toggle();
            enableOnNextFrame = false;
        }
	}

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.name == Globals.enemyFCStr ||
            col.gameObject.name == Globals.enemyHBStr)
        {
            // The Enemy component lives on the parent of the colliding object, so a collider with
            // no parent is ignored.
            if (col.transform.parent == null)
                return;

            Enemy enemy = col.transform.parent.GetComponent<Enemy>();
            // Mini-bosses, bosses and training dummies never get one of these bars.
            if (enemy == null ||
                enemy is MiniBoss ||
                enemy is Boss ||
                enemy is TrainingDummy)
                return;

            HealthBar newHPBar = PoolManager.GetPoolItem<HealthBar>();
            newHPBar.parentTrans = enemy.transform;
            newHPBar.parentHealth = enemy.health;
            newHPBar.SetBarDimensions(0.44f, 0.56f, 0.45f, 0.46f);
            newHPBar.canvas.enabled = true;
        }
    }
}
