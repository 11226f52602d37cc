/*
 * Controls a water orb that hovers toward an idle spot after spawning and can be launched at a
 * target. FixedUpdate eases it toward idlePosition until resetStopwatch stops running, and at that
 * point an orb that was never launched bursts through Reset. Activate switches it to a quick
 * straight move to the attack point. When that move ends, the Fire animation plays facing the
 * attack direction. Reset acts once: a launched orb gets a splash and a delayed destroy, and any
 * other orb explodes and is destroyed at once.
 */
using UnityEngine;

public class AquaBlitzBall : MonoBehaviour {
  private static GameObject prefab;
  private new Rigidbody2D rigidbody2D;
  public Animator anim;
  public Attack attack;
  
  public Vector2 idlePosition;
  public Vector2 idleVector;

  private Vector2 startPosition;
  private Vector2 atkPosition;
  private Vector2 atkVector;

  private float moveLerpValue;
  public bool activated;
  private bool moveCompleted;
  private bool destroyQueued;

  private ChaosQuickStopwatch idleStopwatch = new ChaosQuickStopwatch(1.25f);
  private ChaosQuickStopwatch resetStopwatch = new ChaosQuickStopwatch(2.00f);
  private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.1f);
  
  public static GameObject Prefab {
    get {
      return prefab ??
             (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AquaBlitzBall.prefab"));
    }
  }

  private void Awake() {
    rigidbody2D = GetComponent<Rigidbody2D>();
  }

  private void Start() {
    startPosition = transform.position;
    idleStopwatch.IsRunning = true;
    resetStopwatch.IsRunning = true;
    
    var emit = PoolManager.GetPoolItem<WaterDropEmitter>();
    emit.Emit(particleCount: 5, position: startPosition,
        overrides: WaterDropEmitter.MedWaterExplosionOverride);
    SoundManager.PlayWithDistAndSPR("AquaVortex", startPosition);
  }

  private void FixedUpdate() {
    if (activated) {
      if (!moveCompleted) {
        moveLerpValue = moveStopwatch.TimePercentage;
        rigidbody2D.MovePosition(Vector2.Lerp(startPosition, atkPosition, moveLerpValue));
        if (moveLerpValue >= 1.0f) {
          moveCompleted = true;
          anim.Play("Fire", -1, 0.0f);
          transform.rotation = Globals.GetRotationQuaternion(atkVector);
        }
      }
    } else {
      if (resetStopwatch.IsRunning) {
        moveLerpValue = idleStopwatch.TimePercentage;
        // Lerping from the current position each step with a rising fraction closes in faster over
        // time. At 0.5 the orb covers half the remaining gap, and at 1.0 it lands on idlePosition.
        rigidbody2D.MovePosition(Vector2.Lerp(transform.position, idlePosition, moveLerpValue));
      } else {
        Reset();
      }
    }
  }

  public void Activate(Vector2 givenPosition, Vector2 givenVector, Vector2 flyVector) {
    activated = true;
    moveStopwatch.IsRunning = true;
    
    // The move starts from wherever the orb is hovering at launch, not from its spawn point.
    startPosition = transform.position;
    atkPosition = givenPosition;
    atkVector = givenVector;
    transform.rotation = Globals.GetRotationQuaternion(flyVector);
    // Hits use the attack direction as their knockback vector.
    attack.knockbackOverwriteVector = atkVector;
    anim.Play("Attack", -1, 0.0f);
  }

  public void Reset() {
    // Makes Reset take effect only once, however often it is called.
    if (destroyQueued) return;
    destroyQueued = true;
    if (activated) {
      SoundManager.PlayWithDistAndSPR("AquaSplash", atkPosition);
      PoolManager.GetPoolItem<WaterHitEffect>()
          .EmitSingle(
              particleCount: 1,
              position: transform.position,
              localEulerAngles: Globals.GetRotationVector(atkVector)
          );
      if (gameObject != null) Destroy(gameObject, 1.0f);
    } else {
      PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion")
          .Emit(particleCount: 1, position: transform.position);
      SoundManager.PlayWithDistAndSPR("WaterExplode", transform.position);
      Destroy(gameObject);
    }
  }

  public void RandomizeIdleAnim() {
     anim.Play("Idle", -1, Random.Range(0.0f, 1.0f)); 
  }
}
