/*
 * Runs an expanding fire area that hits in pulses and then bursts. Start plays a sound and starts
 * two timers: an interval stopwatch that gates the attack collider, and a quick stopwatch that
 * drives growth. Each FixedUpdate toggles the collider from the interval state. Until growth
 * finishes, it also grows the particle ring and the collider from minRadius to maxRadius. When the
 * interval stopwatch reports Done, the zone closes its collider, releases a burst and smoke, and
 * destroys itself after one second.
 */
using UnityEngine;
public class FireZone : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireZone.prefab"));

    //settings
    private float minRadius = 1.5f;
    private float maxRadius = 3f;
    private ChaosQuickStopwatch expandStopwatch = new ChaosQuickStopwatch(.75f);
    private int attackCount = 8;
    private float attackInterval = .125f;

    //components
    public Attack attack;
    public CircleCollider2D attackCol;
    public ParticleSystem firePartSys;
    private ParticleSystem.MainModule fireMainMod;
    private ParticleSystem.ShapeModule fireShapeMod;

    //current values
    private bool createBurst = true, expandCompleted;
    private float expandLerpVal, lerpedRadius;
    private int attackStopwatchID;
    [HideInInspector]
    public bool durationCompleted;

    private void Awake()
    {
        // Particle modules are handles onto the system, so writes through these copies change
        // firePartSys; they stay unset when firePartSys is null.
        if (firePartSys != null)
		{
            fireMainMod = firePartSys.main;
            fireShapeMod = firePartSys.shape;
        }
    }

    private void Start()
    {
        SoundManager.PlayAudioWithDistance
            ("FlameSlam", transform.position);

        attackStopwatchID = ChaosStopwatch.Begin(0, true, attackInterval, attackCount + 1);
        expandStopwatch.IsRunning = true;
    }

    private void FixedUpdate()
	{
        if (durationCompleted) return;

        // Running closes the collider between pulses; Ready reopens it for one pulse unless a
        // second check, made with false, already reports Done.
        switch (ChaosStopwatch.CheckInterval(attackStopwatchID))
        {
            case StopwatchState.Running:
                attackCol.enabled = false; //disable
                break;
            case StopwatchState.Ready:
                if (ChaosStopwatch.CheckInterval(attackStopwatchID, false) != StopwatchState.Done)
                    attackCol.enabled = true; //re-enable
                break;
            case StopwatchState.Done:
                attackCol.enabled = false; //disable
                // durationCompleted makes every later FixedUpdate return at the top, so this
                // cleanup runs once.
                durationCompleted = true;
                fireShapeMod.radius = 0.25f;
                fireShapeMod.arcMode = ParticleSystemShapeMultiModeValue.Random;
                fireMainMod.startSpeed = 3;
                firePartSys.Stop();
                // When Reset has cleared createBurst, the zone still stops and smokes here but
                // skips the burst, the burn mark and the shake.
                if (createBurst && attack.atkInfo != null)
				{
                    firePartSys.Emit(50);
                    FlameBurst.CreateBurst(transform.position, attack.atkInfo.skillCategory, attack.atkInfo.skillID, 2, maxRadius + .25f);
                    PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTimeTwo);
                    CameraController.ShakeCamera(.3f);
                }
                // Twelve smoke puffs at circle offsets scaled by maxRadius * .9, which is 2.7
                // units with the default maxRadius of 3.
                for (int i = 0; i < 12; i++)
                {
                    PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit
                    (
						3,
                        transform.position + ((Vector3)Globals.GetCirclePositionVector(12, i) * maxRadius * .9f)
                    );
                }
                Destroy(gameObject, 1);
                break;
        }

        if (!expandCompleted)
        {
            // Example: at progress 0.5 the collider radius is 2.25, the particle ring 1.75 (half a
            // unit inside) and arcSpeed 1.25; Mathf.Lerp clamps, so progress past 1 holds
            // maxRadius.
            expandLerpVal = expandStopwatch.TimePercentage;
            fireShapeMod.arcSpeed = Mathf.Lerp(.5f, 2, expandLerpVal);
            lerpedRadius = Mathf.Lerp(minRadius, maxRadius, expandLerpVal);
            fireShapeMod.radius = lerpedRadius - .5f;
            attackCol.radius = lerpedRadius;
            expandCompleted = expandLerpVal >= 1f;
        }
    }

	public void Reset()
	{
        // Stopping the stopwatch and marking expansion complete freezes the radius where it is,
        // and clearing createBurst suppresses the burst if the Done branch later runs.
        ChaosStopwatch.Stop(attackStopwatchID);
        createBurst = false;
        expandCompleted = true; //set completed
    }
}
