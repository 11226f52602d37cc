/*
 * Runs a bubble that lasts for lifeTime seconds or until its Health reaches zero, whichever comes
 * first. It then destroys itself and plays a pop sound from OnDestroy. Start passes the attack's
 * skill category to the child wave negator when the attack carries info.
 */
using UnityEngine;

public class AquaBubble : MonoBehaviour {
  [HideInInspector] public Attack attack;
  [HideInInspector] public CircleCollider2D atkCollider;
  [HideInInspector] public Health health;
  [HideInInspector] private NegateWaves waveNegator;
  [HideInInspector] public GameObject parentObject;
  [HideInInspector] public int lifeTimeStopwatchID;
  
  public float lifeTime;

  private static GameObject _prefab;

  public static GameObject Prefab {
    get {
      if (_prefab == null) {
        _prefab =
          ChaosBundle.Get("Assets/Prefabs/AreaEffects/AquaBubble.prefab");
      }

      return _prefab;
    }
  }

  private void Awake() {
    var t = transform.Find("AttackBox");
    attack = t.GetComponentInChildren<Attack>();
    atkCollider = t.GetComponent<CircleCollider2D>();
    health = GetComponent<Health>();
    waveNegator = GetComponentInChildren<NegateWaves>();
  }

  private void Start() {
    lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime);
    // atkInfo may be unset, and in that case the negator keeps its own category.
    if (attack.atkInfo != null) {
      waveNegator.skillCategory = attack.atkInfo.skillCategory;
    }
  }

  private void Update() {
    if (ChaosStopwatch.Check(lifeTimeStopwatchID) || health.CurrentHealthValue <= 0) {
      Destroy(gameObject);
    }
  }

  private void OnDestroy() {
    SoundManager.PlayAudioWithDistance("BubblePop", transform.position);
  }
}
