/*
 * Spawns a short-lived attack area that strikes in pulses. Awake finds the child Attack and turns
 * its collider off, and Start splits duration into maxHitCount equal intervals timed by a
 * stopwatch. Update then enables the collider while that stopwatch is Running, disables it when
 * Ready, and destroys the object once it reports Done.
 */
using System.Linq;
using UnityEngine;

public class AirTrail : MonoBehaviour  {
  public float duration = 1.0f;
  public int maxHitCount = 4;

  [HideInInspector] public Attack attackBox;

  private static GameObject _prefab;
  private int hitCDStopwatchID;
  private float hitDelay;
  private Collider2D attackCollider;
  
  public static GameObject Prefab {
    get {
      if (_prefab == null) {
        _prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/AirTrail.prefab");
      }

      return _prefab;
    }
  }

  private void Awake() {
    attackBox = transform.Find("Attack").GetComponent<Attack>();
    attackCollider = attackBox.GetComponent<Collider2D>();
    attackCollider.enabled = false;
  }

  private void Start() {
    maxHitCount = Mathf.Max(0, maxHitCount);
    // With the defaults, 1.0 / 4 gives a 0.25 second interval between hits.
    hitDelay = duration / maxHitCount;
    hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
  }

  private void Update() {
    switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID, true)) {
      case StopwatchState.Running:
        attackCollider.enabled = true;
        break;
      case StopwatchState.Ready:
        attackCollider.enabled = false;
        break;
      case StopwatchState.Done:
        Destroy(gameObject);
        break;
    }
  }
}
