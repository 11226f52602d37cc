/*
 * Creates a short-lived area that locks the skills of whatever it hits. Start subscribes
 * OnTargetHit to the attack, enables the collider for 0.25 s, schedules destruction after one
 * second, and plays a camera shake and crater. FixedUpdate turns the collider off once the
 * stopwatch stops.
 */
using UnityEngine;

public class ChaosNullifier : MonoBehaviour {
    static GameObject prefab;
    public static GameObject Prefab => 
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosNullifier.prefab"));

    #region Attributes
    public Attack attack;
    public CircleCollider2D atkCollider;
    bool atkCompleted;
    Player currentPlayer;
    Enemy currentEnemy;

    ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
    float forcedCooldown = 6f;
    float destroyDelay = 1f;
    #endregion

    // Start is called before the first frame update
    void Start() {
        attack.entityCollisionEventHandlers += OnTargetHit;

        atkCollider.enabled = true;
        atkStopwatch.IsRunning = true;
        Destroy(gameObject, destroyDelay);

        CameraController.ShakeCamera(1f, false);
        PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(
            1, transform.position
        );
    }

    void FixedUpdate() {
        if (!atkCompleted && !atkStopwatch.IsRunning) {
            atkCompleted = true;
            atkCollider.enabled = false;
        }
    }

    void OnTargetHit(Entity givenEnt) {
        if (givenEnt == null) return;

        // Bosses are excluded. Other enemies get a skill-lock effect for forcedCooldown seconds,
        // and each of their skills gets a cooldown of 6 to 9 s, so their skills return at
        // staggered times.
        if (givenEnt is Enemy && !(givenEnt is Boss)) {
            givenEnt.dotManager.AddDot(new SkillLockDotEffect(givenEnt, forcedCooldown));

            currentEnemy = givenEnt as Enemy;
            foreach (var skill in currentEnemy.availableEnemySkillsDict.Values) {
                if (skill != null) skill.StartCooldown(forcedCooldown + Random.Range(0f, 3f));
            }
        }
        else if (givenEnt is Player) {
            givenEnt.dotManager.AddDot(new SkillLockDotEffect(givenEnt, forcedCooldown));

            currentPlayer = givenEnt as Player;
            foreach (var skill in currentPlayer.assignedSkills) {
                // Players keep their basic and dash skills; every other non-null assigned skill
                // gets the 6 s cooldown.
                if (skill != null && !skill.isBasic && !skill.isDash) {
                    skill.StartCooldownTimer(forcedCooldown, true);
                }
            }
        }
    }
}
