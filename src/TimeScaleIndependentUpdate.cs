using UnityEngine;

/// <summary>
/// Base for UI that must keep animating while the game is paused (Time.timeScale 0). Subclasses
/// call base.Awake and base.Update and read deltaTime, the real seconds since the last Update.
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour
{
    private float previousRealTime;

    protected float deltaTime { get; private set; }

    protected virtual void Awake()
    {
        previousRealTime = Time.realtimeSinceStartup;
    }

    protected virtual void Update()
    {
        float realTime = Time.realtimeSinceStartup;
        deltaTime = realTime - previousRealTime;
        previousRealTime = realTime;
    }
}
