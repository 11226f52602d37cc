/*
 * Floor trap that arms and then explodes. Start slows the animator so the arming animation spans
 * armTime. ArmTrap starts a stopwatch for duration. After that, either the stopwatch running out
 * in Update or a matching floor-contact trigger calls Explode, which runs only once.
 */
using UnityEngine;

public class IceTrap : MonoBehaviour
{
    static GameObject prefab;
    public Animator anim;
    public Attack attack;
    public ThrownItem throwScript;
    public ParticleSystem blastEmitter;
    public bool attackEnemies, attackAllies;
    public float armTime = 2;
    public float duration = 10;
    bool armCompleted;
    bool explodeCompleted;
    int durationStopwatchID = -1;


    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/IceTrap.prefab"));
        }
    }

    void Start()
    {
        // armTime is clamped to at least 0.1 s so the speed stays finite; an armTime of 2 gives a
        // speed of 0.5.
        anim.speed = 1 / Mathf.Max(0.1f, armTime);
        SoundManager.PlayWithDistAndSPR("IceTrapArm", transform.position, 1);
    }

    void Update()
    {
        if (explodeCompleted)
        {
            return;
        }

        if (armCompleted && ChaosStopwatch.Check(durationStopwatchID))
        {
            Explode();
        }
    }

    public void ArmTrap()
    {
        if (armCompleted)
        {
            return;
        }
        armCompleted = true;
        anim.speed = 1;
        // Once armed, the trap explodes by itself after duration seconds even if nothing touches
        // it.
        durationStopwatchID = ChaosStopwatch.Begin(duration);
    }

    void Explode()
    {
        if (explodeCompleted)
        {
            return;
        }
        // The flag is set before the effects play, so the blast, particles and sound happen only
        // once.
        explodeCompleted = true;
        anim.Play("Explode");
        blastEmitter.Emit(200);
        PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, transform.position);
        SoundManager.PlayWithDistAndSPR("IceExplode", transform.position, 1);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (explodeCompleted || !armCompleted)
        {
            return;
        }
        // Targets are matched by collider name, so only colliders named EnemyFloorContact or
        // AllyFloorContact trigger the trap, and only if the matching flag is set.
        if ((attackEnemies && other.name == "EnemyFloorContact") ||
            (attackAllies && other.name == "AllyFloorContact"))
        {
            Explode();
        }
    }
}
