/*
 * A lightning bolt that can ease its speed down from its starting moveSpeed to minSpeed, driven by
 * an externally assigned stopwatch. On reset it plays hit effects and sound. If it is empowered,
 * and empTrans lies within 16 units with clear line of sight, it also spawns a lightning stream to
 * that transform carrying its level-2 attack, with one hit.
 */
using UnityEngine;


public class ThunderFanProjectile : Projectile
{
    #region Properties and Variables
    float speedLerpValue;
    float maxSpeed;
    public bool lerpSpeed = true;
    [HideInInspector]
    public int speedStopwatchID = -1;
    float minSpeed = 3;
    bool speedLerpComplete;

    public bool isEmpowered = false;
    private float maxDistance = 16;
    [HideInInspector]
    public Transform empTrans;
    LightningStream currentLS;
    Vector2 currentPosition;

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ThunderFanProjectile.prefab")); }
    }
    #endregion

    #region MonoBehaviour
    public override void Start()
    {
        base.Start();
        // Captured after base.Start, so the starting moveSpeed is the top of the slowdown.
        maxSpeed = moveSpeed;
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if(lerpSpeed && !speedLerpComplete)
        {
            // Progress is squared, so the slowdown starts gently. With maxSpeed 19 at half
            // progress, t is 0.25 and speed is 19 − 0.25 × 16 = 15.
            speedLerpValue = ChaosStopwatch.GetTimePercentage(speedStopwatchID);
            // Once progress reaches 1 the lerp stops running and the speed stays at minSpeed.
            speedLerpComplete = speedLerpValue >= 1;
            moveSpeed = Mathf.Lerp(maxSpeed, minSpeed, speedLerpValue * speedLerpValue);
        }
    }


    public override void ResetProjectile()
    {
        base.ResetProjectile();
        // The position is captured after the base reset and used for the effects, the range check
        // and the stream origin.
        currentPosition = transform.position;
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, currentPosition);
        SoundManager.PlayAudioWithDistance("LightningBurst", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

        if (isEmpowered && empTrans != null)
        {
            // Both checks must pass: within maxDistance, and no upper wall or obstacle between the
            // bolt and empTrans.
            if (Vector2.Distance(currentPosition, empTrans.position) < maxDistance
                && Entity.HasLineOfSight(currentPosition, empTrans.position, maxDistance, ChaosCollisions.layerUpperWallAndObst))
            {
                currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab,
                                                              transform.parent, currentPosition);
                // The attack box moves to level 2 first, so the stream copies level-2 info.
                attackBox.ChangeAttackInfoLevel(2);
                currentLS.attack.SetAttackInfo(attackBox.atkInfo);
                currentLS.hitCount = 1;
                currentLS.targetTrans = empTrans;
            }
        }
    }
    #endregion
}
