/*
 * A vortex trap that warms up for warmupTime, then enables its attack collider and wind particles
 * until lifeTime runs out. The first non-Destructible entity it hits makes it fire one VacuumShot
 * from above the trap, aimed at that entity or along the knockback override vector, and then tear
 * down. Reset is the single teardown path for both expiry and hits, and destroyQueued guards it.
 * SetSkillInfo supplies the skill category, ID and owner entity that the shot inherits.
 */
using UnityEngine;

public class VortexTrap : MonoBehaviour
{
    private static GameObject prefab;

    public Attack attack;
    public CircleCollider2D attackCol;
    public ParticleSystem windPartSys;
    public ParticleSystem dustPartSys;

    private int warmupStopwatchID;
    private bool warmupCompleted = false;
    private int lifeStopwatchID;
    /// <summary>
    /// These stay empty until SetSkillInfo is called, and then they are passed to the vacuum shot.
    /// </summary>
    private string skillCategory = string.Empty;
    private string skillID = string.Empty;
    private Entity parentEntity;
    /// <summary>
    /// Converts from Vector3.up, giving (0, 1). It sets where the shot spawns and where the start
    /// trails begin.
    /// </summary>
    private Vector2 spawnOffset = Vector3.up;
    private bool destroyQueued = false;
    /// <summary>
    /// Limits the trap to a single vacuum shot.
    /// </summary>
    private bool targetHit = false;
    private bool warmUpEffectDone = false;
    private AudioSource spinAudio;
    private Vector2 currentPos;

    public float warmupTime = 0.5f;
    public float lifeTime = 3.5f;
    public bool alignVacuumToKBVec;

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VortexTrap.prefab"));
        }
    }

    private void Start()
    {
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;

        // Both timers start together, so lifeTime includes the warmup: with the defaults of 0.5
        // and 3.5, the attack is active for about 3 s.
        warmupStopwatchID = ChaosStopwatch.Begin(warmupTime, false, 0f, 0, 0);
        lifeStopwatchID = ChaosStopwatch.Begin(lifeTime, false, 0f, 0, 0);

        //  effects
        currentPos = transform.position;
        PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, currentPos);
		PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, currentPos, null, Globals.Vector3AngleDown);
		// Each trail runs from 2.5 units above the trap down to it.
		PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(currentPos + spawnOffset * 2.5f, currentPos);
		PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(currentPos + spawnOffset * 2.5f, currentPos);
    }   //  Start()

    private void Update()
    {
        if (destroyQueued)
        {
            return;
        }

        // Lifetime is checked before warmup, so expiry wins even if the warmup has not finished.
        if (ChaosStopwatch.Check(lifeStopwatchID))
        {
            Reset();
            return;
        }

        if (!warmupCompleted)
        {
            // Refreshed every frame during warmup so the effects follow the trap if it moves.
            currentPos = transform.position;

            if (ChaosStopwatch.Check(warmupStopwatchID))
            {
                PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, currentPos + Vector2.up * 0.25f);
                PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, currentPos + Vector2.up * 0.5f, null, Globals.Vector3AngleDown);
                PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, currentPos + Vector2.up * 0.75f);
                PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, currentPos + Vector2.up * 1, null, Globals.Vector3AngleDown);
                dustPartSys.Emit(100);
                warmupCompleted = true;
                attackCol.enabled = true;
                windPartSys.Play();

                //  another spinning effect
                PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, currentPos, null, Globals.GetRotationVector(Vector2.up));
            }
            else if (!warmUpEffectDone && ChaosStopwatch.GetTimePercentage(warmupStopwatchID) >= 0.5f)
            {
                // The flag makes the halfway swirl emit only once, at 50% of the warmup.
                warmUpEffectDone = true;
                PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, currentPos);
                PoolManager.GetPoolItem<ParticleEffect>("WindSwirlMed").Emit(1, currentPos, null, Globals.Vector3AngleDown);
            }
        }

        //  loop audio
        spinAudio = SoundManager.PlayIfNotPlaying("WindVortexLoop", spinAudio, transform, true);
    }   //  Update()

    private void OnTargetHit(Entity givenEntity)
    {
        // Destructible entities and repeat hits are ignored, so only one real target triggers the
        // shot.
        if (targetHit || givenEntity == null || givenEntity is Destructible)
        {
            return;
        }

        targetHit = true;
        // The direction is the normalized vector from the trap to the entity.
        CreateVacuumShot((givenEntity.transform.position - transform.position).normalized);

        //  vfx on top
        currentPos = transform.position;
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, currentPos);
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, currentPos, null, Globals.Vector3AngleDown);

        // The trap tears down right after its one shot.
        Reset();
    }   //  OnTargetHit()

    private void CreateVacuumShot(Vector2 givenVector)
    {
        if (alignVacuumToKBVec)
        {
            // When the flag is set, the shot ignores the target's direction and uses the attack's
            // knockback override vector.
            givenVector = attack.knockbackOverwriteVector;
        }

        currentPos = transform.position;
        // Spawned one unit above the trap, rotated to face givenVector, and owned by the entity
        // passed to SetSkillInfo.
        VacuumShot newVS = (VacuumShot)Projectile.CreateProjectile(parentEntity, VacuumShot.Prefab, currentPos + spawnOffset, Globals.GetRotationQuaternion(givenVector));
        // The shot uses attack level 1, while SetSkillInfo gives the trap itself level 3.
        newVS.attackBox.SetAttackInfo(skillCategory, skillID, 1, false);
        newVS.moveVector = givenVector;
        SoundManager.PlayWithDistAndSPR("VacuumShot", currentPos, 1f);
    }   //  CreateVacuumShot()

    private void Reset()
    {
        if (destroyQueued)
        {
            return;
        }

        // Setting the flag first makes later calls from Update or a hit return early.
        destroyQueued = true;
        windPartSys.Stop();
        windPartSys.Clear();
        dustPartSys.Stop();
        attackCol.enabled = false;
        // The one-second delay lets the bursts play out, while the disabled collider and the
        // removed handler prevent further hits in that time.
        Destroy(gameObject, 1f);
        attack.entityCollisionEventHandlers -= OnTargetHit;

        //  vfx on top
        currentPos = transform.position;
        PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst").Emit(1, currentPos);
        PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, currentPos + Vector2.up * 0.5f);
        PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, currentPos + Vector2.up * 1f, null, Globals.Vector3AngleDown);

        if (spinAudio != null)
        {
            spinAudio.Stop();
            spinAudio = null;
        }
    }   //  Reset()

    public void SetSkillInfo(string givenCategory, string givenID, Entity givenEntity)
    {
        attack.SetAttackInfo(givenCategory, givenID, 3, false);
        skillCategory = givenCategory;
        skillID = givenID;
        parentEntity = givenEntity;
    }

    /// <summary>
    /// Stops the loop sound if the object is destroyed while the sound is still held.
    /// </summary>
    private void OnDestroy()
    {
        if (spinAudio != null)
        {
            spinAudio.Stop();
            spinAudio = null;
        }
    }
}
