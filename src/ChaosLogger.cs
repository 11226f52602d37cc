using UnityEngine;

/// <summary>
/// The Logger object that GameController creates once per process. Only one instance is kept,
/// and it survives scene loads.
/// </summary>
public class ChaosLogger : MonoBehaviour
{
    private static ChaosLogger instance;

    public static ChaosLogger Instance { get { return instance; } }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
