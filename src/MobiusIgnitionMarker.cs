/*
 * Marker that sticks to a target entity and stacks up to three levels, each shown by an orbiting
 * copy of its Orbital child. TargetHit raises the level, deals damage at attack level MarkerLevel
 * + 1, spawns an explosion and spaces the active orbitals evenly around the circle. Each time the
 * 3.5 s duration stopwatch ends, Update drops one level, hides the top orbital and respaces the
 * rest. Reaching zero clears targetEntity, and that destroys the marker on the next Update.
 * FixedUpdate keeps the marker on the target's hurt box and moves each active orbital.
 */
using UnityEngine;

#pragma warning disable 1591

public class MobiusIgnitionMarker : MonoBehaviour
{
    private static GameObject prefab;
    public static   GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/MobiusIgnitionMarker.prefab"));
        
    private int markerLevel;
    private const int markerLevelMax = 3;
    public int MarkerLevel
    {
        get => markerLevel;
        // The clamp keeps a decrement at 0 at 0 and an increment past 3 at 3.
        set => markerLevel = Mathf.Clamp(value, 0, markerLevelMax);
    }

    [HideInInspector] public Entity  targetEntity;
    [HideInInspector] public Attack  attack;
    [HideInInspector] public Vector2 attackVector = Vector2.zero;
    private GameObject               orbital;

    private ChaosQuickStopwatch      durationStopwatch = new ChaosQuickStopwatch(3.5f);
    /// <summary>
    /// Sized to the maximum level. Slot 0 is the prefab's own Orbital child, and slots 1 and 2 are
    /// filled in TargetHit as they are needed.
    /// </summary>
    private Movement[]               orbitalMoveArray  = new Movement[markerLevelMax];
    
    private void Awake()
    {
        attack = GetComponent<Attack>();
        orbital = transform.Find("Orbital").gameObject;
        orbitalMoveArray[0] = orbital.GetComponent<Movement>();
    }

    private void Start() { durationStopwatch.IsRunning = true; }

    private void Update()
    {
        if (targetEntity == null)
        {
            Destroy(gameObject);
            return;
        }
        if (!durationStopwatch.IsRunning)
        {
            MarkerLevel--;
            // A marker that is never hit starts at level 0, so its first expiry also lands here
            // and removes it.
            if (MarkerLevel == 0)
            {
                targetEntity = null;
            }
            else
            {
                durationStopwatch.IsRunning = true;
                // After the decrement, MarkerLevel is the index of the orbital just lost. For
                // example, going from 3 to 2 hides index 2.
                orbitalMoveArray[MarkerLevel].gameObject.SetActive(false);
                for (int i = 0; i < MarkerLevel; i++)
                {
                    orbitalMoveArray[i].InitOrbitAngle(Globals.GetCirclePositionVector(MarkerLevel, i));
                }
            }
            return;
        }
    }
    
    private void FixedUpdate() {
        if (targetEntity == null) { return; }
        transform.position = targetEntity.hurtBoxTransform.position;

        for (int i = 0; i < MarkerLevel; i++)
        {
            orbitalMoveArray[i].OrbitTarget(transform.position);
        }
    }
    
    public void TargetHit()
    {
        if (targetEntity == null || targetEntity.health == null) { return; }
        
        MarkerLevel++;
        durationStopwatch.IsRunning = true;

        // Example: the first hit raises the level from 0 to 1 and uses attack level 2. At the cap,
        // more hits keep using level 4.
        attack.ChangeAttackInfoLevel(MarkerLevel + 1);
        // Knockback follows attackVector scaled by the multiplier of the level just set, so the
        // level has to change before this line.
        attack.atkInfo.knockbackVector = attackVector * attack.atkInfo.knockbackMultiplier;
        targetEntity.health.TakeDamage(attack.atkInfo);

        FireExplosion.SpawnExplosion(transform.position, .5f, 1f);
        
        for (int i = 0; i < MarkerLevel; i++)
        {
            if (orbitalMoveArray[i] == null)
            {
                // Clones are parented to the marker, so they are destroyed along with it.
                orbitalMoveArray[i] = Instantiate(orbital, transform.position, Quaternion.identity, transform).GetComponent<Movement>();
            }
            orbitalMoveArray[i].gameObject.SetActive(true);
            // Orbit speed grows with the level: 3, 4 and then 5.
            orbitalMoveArray[i].orbitSpeed = 2f + MarkerLevel;
            orbitalMoveArray[i].InitOrbitAngle(Globals.GetCirclePositionVector(MarkerLevel, i));
        }
    }
}
