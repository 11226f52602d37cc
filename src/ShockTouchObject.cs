/*
 * Lightning touch that strikes in one or two timed phases. Start records the spawn point, turns on
 * the circle collider and starts a 0.15 s stopwatch, or half that when empowered. When the
 * stopwatch ends, FixedUpdate handles the next phase. With useBurst set, it switches the attack to
 * the LightningBurstBasic skill, swaps to the box collider and restarts the timer. Otherwise it
 * turns both colliders off and marks the attack finished. Removal of the object is left to the
 * inherited Update checks.
 */
using UnityEngine;

#pragma warning disable 1591

public class ShockTouchObject : MeleeAttackObject
{
    private static GameObject       prefab;
    public static   GameObject      Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/ShockTouchObject.prefab"));

    public bool                     isEmpowered;
    public bool                     useBurst;
    private const  float            atkDelay = .15f;
    private static string           burstSkillID = "LightningBurstBasic";
    
    private Vector2                 attackPos;
    private ChaosQuickStopwatch     attackStopwatch = new ChaosQuickStopwatch(atkDelay);
    private bool                    attackFinished;
    private CircleCollider2D        circCol;
    private BoxCollider2D           boxCol;
    
    public override void Awake()
    {
        base.Awake();
        // Both colliders sit on the AttackBox child, so this needs base.Awake to have found an
        // attack.
        circCol = attack.transform.GetComponent<CircleCollider2D>();
        boxCol  = attack.transform.GetComponent<BoxCollider2D>();
    }
    
    public override void Start()
    {
        base.Start();
        
        // Halves the delay for empowered casts, for example from 0.15 s to 0.075 s.
        if (isEmpowered) { attackStopwatch.SetDelay(atkDelay / 2, false, false); }
        attackStopwatch.IsRunning = true;
        // The effects and the burst use this saved point, even if the object moves later.
        attackPos = transform.position;
        circCol.enabled = true;
        
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, attackPos);
        PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(2, attackPos, LightningAuraEffect.SmallLongAuraOverride);
        SoundManager.PlayAudioWithDistance("BallLightningLoop", transform.position, null, 24f, -1f, 1.1f);
    }
    
    private void FixedUpdate()
    {
        if (!attackFinished && !attackStopwatch.IsRunning)
        {
            if (useBurst)
            {
                // Clearing the flag makes the burst happen once. The next expiry takes the
                // finishing branch.
                useBurst = false;
                attackStopwatch.IsRunning = true;
                
                // The burst's skill level is 2 when empowered and 1 otherwise.
                attack.SetAttackInfo(attack.atkInfo.skillCategory, burstSkillID, isEmpowered ? 2 : 1);
                circCol.enabled = false;
                boxCol.enabled = true;

                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, attackPos);
                // The blast effect is placed one attack vector ahead and rotated to the attack
                // direction.
                PoolManager.GetPoolItem<LightningBlastEffect>().Play((Vector3)(attackPos + attackVec), ((Vector3)attackVec).GetRotationVector());
                SoundManager.PlayAudioWithDistance("BallLightningEnd", attackPos, null, 24f, -1f, 1.25f);
                CameraController.ShakeCamera(.35f);
            }
            else
            {
                circCol.enabled = false;
                boxCol.enabled  = false;
                attackFinished  = true;
            }
        }
    }
}
