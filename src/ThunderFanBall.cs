/*
 * Spawns a ring of 16 thunder fan projectiles on Start and again on reset, each time with a
 * thunderclap and a lightning burst. Every 0.125s it shoots one more fan projectile from a
 * rotating position relative to its reversed travel direction, and it resets after 24 such shots.
 * Its own attack collider is switched off for one physics step every 0.125s. The fan projectiles
 * carry the attack info read at Start, and their empTrans points back to this ball.
 */
using UnityEngine;


public class ThunderFanBall : Projectile
{
    #region Properties and Variables

    private static GameObject prefab;
    public static GameObject Prefab
    {
        // Loads the prefab from the bundle on first access and caches it.
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ThunderFanBall.prefab")); }
    }

    private Collider2D atkCollider;
    private bool atkDisabled;

    ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);

    AttackInfo shootAtkInfo;

    ChaosQuickStopwatch shootStopwatch = new ChaosQuickStopwatch(0.125f);
    int shootIndex = 0;
    int shootPositions = 16;
    ThunderFanProjectile currentFP;
    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();
        atkCollider = attackBox.GetComponent<Collider2D>();
    }

    public override void Start()
    {
        base.Start();
        // Read before the switch to level 3, which is what the ball itself then uses.
        shootAtkInfo = attackBox.atkInfo;
        attackBox.ChangeAttackInfoLevel(3);
        Show();
        CreateThunderFanBurst();
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // This clears the off-step from the previous call, so the collider is off for exactly one
        // FixedUpdate each cycle.
        if(atkDisabled)
        {
            atkDisabled = false;
            atkCollider.enabled = true;
        }

        if(!atkStopwatch.IsRunning)
        {
            atkStopwatch.IsRunning = true;
            atkDisabled = true;
            atkCollider.enabled = false;
        }

        if(!shootStopwatch.IsRunning)
        {
            shootStopwatch.IsRunning = true;
            // The index is incremented before shooting, so the first extra shot uses index 1.
            shootIndex++;
            ShootThunderFan(Globals.GetRotatedCircleVector(shootPositions, shootIndex, -moveVector));
            // 24 shots at 0.125s apart end the ball after about 3s.
            if (shootIndex >= 24)
                ResetProjectile();
        }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        // A reset fires one last full ring.
        CreateThunderFanBurst();
    }
    #endregion

    #region Projectile Implementation

    void ShootThunderFan(Vector2 givenVector)
    {
        // Spawned with no parent, offset from the ball by givenVector, with z dropped through the
        // Vector2 cast.
        currentFP = Globals.ChaosInst<ThunderFanProjectile>(ThunderFanProjectile.Prefab, null, (Vector3) (Vector2) transform.position + (Vector3)givenVector);
        currentFP.parentEntity = parentEntity;
        currentFP.parentObject = parentObject;
        currentFP.attackBox.SetAttackInfo(shootAtkInfo, -1);
        currentFP.moveVector = givenVector;
        // A constant speed, and the empowered flag with empTrans, make each projectile draw a
        // lightning stream back to this ball when it resets.
        currentFP.lerpSpeed = false;
        currentFP.isEmpowered = true;
        currentFP.empTrans = transform;
    }


    void CreateThunderFanBurst()
    {
        SoundManager.PlayAudioWithDistance("ThunderClap", transform.position, null, 24f, -1f, 1f);
        LightningBurst.CreateBurst(transform.position, string.Empty, string.Empty, 1);
        for (int i = 0; i < shootPositions; i++)
        {
            ShootThunderFan(Globals.GetCirclePositionVector(shootPositions, i));
        }
    }
    #endregion
}
