/*
 * Lightning aura that Init configures with skill info and a lifetime. On start it fires a
 * projectile-negating lightning burst, plays a light effect that follows it and pulses its attack
 * collider. FixedUpdate enables the collider; each time the 0.75 s attack stopwatch ends, it
 * disables the collider for that step and restarts the stopwatch. Empowered auras also fire a
 * larger burst on each cycle, while normal ones repeat a crackle sound every 0.2 s. Update stops
 * the light and destroys the object when the duration ends.
 */
using UnityEngine;

public class ElectricAura : MonoBehaviour {

    // Intrinsic
    private static GameObject prefab;
    public static GameObject Prefab { get { prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/AreaEffects/ElectricAura.prefab"); return prefab; } }

    // References
    public Attack attack;
    public CircleCollider2D attackCol;
    private ParticleEffect lightEmitter;

    private bool isEmpowered, atkEnabled, atkCompleted;

    private static string audioID =  "BallLightningLoop";

    private int audioStopwatchID = -1;
    
    private string skillCat = string.Empty, skillID = string.Empty;

    private int durationStopwatchID = -1;
    private float burstScale = 2f;
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.75f);

    /// <summary>
    /// Must run before Start, whose burst reads skillCat, skillID and burstScale; empowerment
    /// raises the burst scale from 2 to 2.5.
    /// </summary>
    public void Init(string givenCat, string givenID, float givenDuration, bool isEmp)
    {
        skillCat = givenCat;
        skillID = givenID;
        isEmpowered = isEmp;
        attack.SetAttackInfo(skillCat, skillID, 1, false);
        durationStopwatchID = ChaosStopwatch.Begin(givenDuration);
        if (isEmpowered)
        {
            burstScale = 2.5f;
        }
    }

    private void Start()
    {
        CreateBurst();
        atkStopwatch.IsRunning = true;

        lightEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightEmitter.Play(position: transform.position, followTransform: transform);
        
        SoundManager.PlayAudioWithDistance("LightningStrike", transform.position);
    }

    private void Update()
    {
        if (atkCompleted) return;

        if (ChaosStopwatch.Check(durationStopwatchID))
        {
            atkCompleted = true;
            lightEmitter.Stop();
            Destroy(gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (atkCompleted) return;

        // The collider is off only for the step in which the cycle restarts and comes back on the
        // next FixedUpdate.
        if (!atkEnabled)
        {
            attackCol.enabled = true;
            atkEnabled = true;
        }

        if (!atkStopwatch.IsRunning)
        {
            atkStopwatch.IsRunning = true;
            attackCol.enabled = false;
            atkEnabled = false;
            if (isEmpowered)
            {
                CreateBurst();
            }
        }

        if (!isEmpowered && ChaosStopwatch.Check(audioStopwatchID))
        {
            audioStopwatchID = ChaosStopwatch.Begin(0.2f);
            SoundManager.PlayAudioWithDistance(audioID, transform.position, overridePitch:Random.Range(1.1f,1.25f));
        }
    }

    private void CreateBurst()
    {
        CameraController.ShakeCamera(0.1f);
        LightningBurst newBurst = LightningBurst.CreateBurst(transform.position, skillCat, skillID, 1, burstScale, false);
        // Each burst gets a NegateProjectiles component carrying this aura's skill category.
        newBurst.gameObject.AddComponent<NegateProjectiles>().skillCategory = skillCat;
    }
}
