/// This is the core script for the Storm area-of-effect.
/// This script handles basic Storm behaviour, Ult execution, and strike timer.

using System.Collections;
using System.Collections.Generic;
using Chaos.VectorExtensions;
using UnityEngine;

public class LightningStorm : MonoBehaviour
{
    #region Static Variables

    private static GameObject _prefab;
    public static GameObject _lightningPrefab;

    #endregion

    #region Static Properties

    /// <summary>
    /// Unity's implicit bool test reloads the prefab from ChaosBundle when the cache is unset or
    /// the cached object has been destroyed, and otherwise returns the cached one.
    /// </summary>
    public static GameObject Prefab => _prefab
        ? _prefab
        : (_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStorm.prefab"));

    /// <summary>
    /// Loads the same asset path as LightningStrike.Prefab but keeps it in a separate cache, and
    /// this is the object StrikeLocation instantiates.
    /// </summary>
    public static GameObject LightningPrefab => _lightningPrefab
        ? _lightningPrefab
        : (_lightningPrefab =
            ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStrike.prefab"));

    #endregion

    #region Public Variables

    public int skillLevel;
    public string skillCategory = string.Empty;
    public string skillID = string.Empty;
    /// <summary>
    /// Base seconds between strike rolls; each cycle scales it by a random 0.8 to 1.2, so 2 becomes
    /// somewhere from 1.6 to 2.4 seconds.
    /// </summary>
    public float strikeDelay;
    /// <summary>
    /// Strike chance from 0 to 1, compared against Random.value and used only when PvP is off; the
    /// ult branch never rolls it.
    /// </summary>
    public float strikeChance;
    public float pvpStrikeChance = 0.08f;

    /// <summary>
    /// While true, Update returns at once and no strikes happen; UseBoltDeluge clears it.
    /// </summary>
    [HideInInspector] public bool overdriveReady;
    /// <summary>
    /// Set only during Bolt Deluge: every target in range is struck each cycle, and the flag is
    /// passed on to each strike's attack info.
    /// </summary>
    [HideInInspector] public bool strikeAllTargets;
    [HideInInspector] public Entity parentEntity;
    [HideInInspector] public Health parentHealth;
    [HideInInspector] public List<GameObject> doNotTargetList;
    /// <summary>
    /// Starts at -1, which is the same value UseBoltDeluge writes to bypass the stopwatch check.
    /// </summary>
    [HideInInspector] public int strikeDelayStopwatchID = -1;
    public GameObject currentStrike;
    [HideInInspector] public Vector3 ultPosition;

    #endregion

    #region Private Variables

    private Animator anim;
    private float radius;

    private List<GameObject>
        validTargets; // Localize memory allocations by using this shared list for condition checks.

    private int targetIndex;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Radius is the sprite's right-hand extent in world units; for example, a bounds.max.x of 1.5
    /// with localScale.x of -2 gives -3, which is then flipped to 3.
    /// </summary>
    private void Awake()
    {
        radius = GetComponent<SpriteRenderer>().sprite.bounds.max.x;
        radius *= transform.localScale.x;
        if (radius < 0)
        {
            radius *= -1;
        }

        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// The gates run in order: overdrive hold, then an owner that is missing, dead or paused, then
    /// the strike timer; only after all three pass is the timer restarted and targets gathered.
    /// </summary>
    private void Update()
    {
        if (overdriveReady)
        {
            return;
        }

        // The null check comes first so the later fsm reads never run on a missing owner;
        // parentHealth may be absent, and then only the state names are checked.
        if (parentEntity == null || (parentHealth != null && parentHealth.healthStat.CurrentValue <= 0) ||
            parentEntity.fsm.currentStateName.Contains("Dead") || parentEntity.fsm.currentStateName.Contains("Paused"))
        {
            return;
        }

        if (!ChaosStopwatch.Check(strikeDelayStopwatchID))
        {
            return;
        }

        // A bit of randomness to the next strike time.
        strikeDelayStopwatchID = ChaosStopwatch.Begin(strikeDelay * Random.Range(0.8f, 1.2f));
        validTargets = Entity.GetAllTargetsInRange(GameController.enemies, transform.position, radius, false,
            doNotTargetList, parentEntity.gameObject);

        // If we are instead using the ultimate, use a constrained list. Ult attack is 100% Lightning Strikes on all targets.
        if (strikeAllTargets)
        {
            // Ult cycles always strike something and return before any chance roll.
            ultPosition = transform.position;
            if (validTargets.Count == 0)
            {
                // With no one in range, one bolt lands at a random offset near the storm, with 0.9
                // of the radius as the bound passed, so the ult still shows lightning.
                StrikeLocation((Vector2)transform.position +
                               Vector2.zero.Randomize(1, radius * 0.9f));
            }
            else
            {
                foreach (GameObject target in validTargets)
                {
                    StrikeLocation(target.transform.position);
                }
            }

            return;
        }

        // No targets means no roll and no strike this cycle, but the timer has already restarted.
        if (validTargets.Count == 0)
        {
            return;
        }
        
        // Simulate Blocking.
        if (GameController.pvpOn)
        {
            // A strike lands when Random.value is at or below the chance; for example, 0.08 gives
            // about an 8% strike per cycle.
            if (Random.value > pvpStrikeChance)
            {
                return;
            }
        }
        else if (Random.value > strikeChance)
        {
            return;
        }

        // The integer Random.Range excludes its upper bound, so the index always falls inside the
        // list.
        targetIndex = Random.Range(0, validTargets.Count);
        StrikeLocation(validTargets[targetIndex].transform.position);

        // Clear the loop for the next cycle.
        validTargets.Clear();
    }

    #endregion

    #region Strike Methods

    /// <summary>
    /// Each call spawns a new strike from LightningPrefab and overwrites currentStrike, then copies
    /// this storm's skill data into the strike's child "AttackBox".
    /// </summary>
    public void StrikeLocation(Vector2 targetLoc)
    {
        currentStrike = Instantiate(LightningPrefab, targetLoc, Quaternion.identity);
        currentStrike.transform.Find("AttackBox").GetComponent<Attack>()
            .SetAttackInfo(skillCategory, skillID, skillLevel, strikeAllTargets);

        // Use an 'inverted' strike 50% of the time for variation purposes.
        if (Random.value > 0.5f)
        {
            currentStrike.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    #endregion

    #region Utility Methods

    /// <summary>
    /// Calling it with no argument restores the normal speed of 1; UseBoltDeluge does this when the
    /// ult ends.
    /// </summary>
    public void SetAnimSpeed(float speed = 1f)
    {
        anim.speed = speed;
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    #endregion

    #region Bolt Deluge

    public void BoltDeluge()
    {
        StartCoroutine(UseBoltDeluge());
    }

    /// <summary>
    /// Saves the strike settings, runs ult mode for 1.55 seconds, then restores them; at a 0.1
    /// second delay (0.08 to 0.12 with jitter) that gives roughly 13 to 19 strike cycles in
    /// addition to the first one.
    /// </summary>
    private IEnumerator UseBoltDeluge()
    {
        float ultDuration = 1.55f;
        float originalStrikeChance = strikeChance;
        float originalStrikeDelay = strikeDelay;

        strikeChance = 1f;
        strikeDelay = 0.1f;
        strikeAllTargets = true;
        strikeDelayStopwatchID = -1; // Bypass the stopwatch's check.
        ultPosition = transform.position;
        // Clearing this lets Update run during the ult even if the storm was waiting in its
        // overdrive state.
        overdriveReady = false;

        yield return new WaitForSeconds(ultDuration);

        strikeChance = originalStrikeChance;
        strikeDelay = originalStrikeDelay;
        strikeAllTargets = false;
        SetAnimSpeed();
    }

    #endregion
}
