using UnityEngine;

/// <summary>
/// Camera that shows the whole stage's minimap at once. Activate centres it on the stage's tile
/// grid and sizes it so the grid fits the view; Disable turns it off. stageOrigin is where the
/// players start on the current stage, set each time a stage is generated (zero until then).
/// </summary>
public class MinimapFullscreen : MonoBehaviour
{
    public static Vector2 stageOrigin = Vector2.zero;

    // World units left free around the grid when it is fitted to the view.
    public float borderSize = 2f;

    private static MinimapFullscreen instance;
    private Camera fullscreenCamera;

    public bool IsActive
    {
        get { return fullscreenCamera != null && fullscreenCamera.enabled; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        fullscreenCamera = GetComponent<Camera>();
        if (fullscreenCamera != null)
        {
            fullscreenCamera.enabled = false;
        }
    }

    void Start()
    {
        LevelGenerator.levelGeneratedEventHandlers += OnLevelGeneratedEvent;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            LevelGenerator.levelGeneratedEventHandlers -= OnLevelGeneratedEvent;
            instance = null;
        }
    }

    public void OnLevelGeneratedEvent()
    {
        stageOrigin = Level.startPosition;
    }

    void OnLevelWasLoaded(int level)
    {
        // A new scene starts with the full map closed.
        Disable();
    }

    public void Activate()
    {
        if (fullscreenCamera == null)
        {
            return;
        }

        Vector2 min = Level.minTileGridPosition;
        Vector2 max = Level.maxTileGridPosition;
        Vector2 centre = Level.AvgTileGridPosition;
        transform.position = new Vector3(centre.x, centre.y, transform.position.z);

        float halfHeight = (max.y - min.y) * 0.5f + borderSize;
        float halfWidth = (max.x - min.x) * 0.5f + borderSize;
        float aspect = fullscreenCamera.aspect > 0f ? fullscreenCamera.aspect : 1f;
        fullscreenCamera.orthographicSize = Mathf.Max(halfHeight, halfWidth / aspect, 1f);
        fullscreenCamera.enabled = true;
    }

    public void Disable()
    {
        if (fullscreenCamera != null)
        {
            fullscreenCamera.enabled = false;
        }
    }
}
