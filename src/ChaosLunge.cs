/*
 * A short-lived chaos projectile that moves for a set time, shrinks away and then resets, adding a
 * chaos damage-over-time effect to entities its attack box hits. SetVars supplies the skill data
 * and the movement and knockback vector, and SetMoveTime sets the move duration. Start arms the
 * move stopwatch and subscribes the hit handler. FixedUpdate then runs two phases in strict order:
 * when the move stopwatch stops it spawns a burst and starts the shrink stopwatch, and when that
 * one stops it calls ResetProjectile, which unsubscribes the handler. StopMove ends the move phase
 * early.
 */
#region Using...
using UnityEngine;
#endregion

public class ChaosLunge : Projectile
{
    #region Variables
    public static GameObject Prefab
    {
        //change this to your folder path if needed
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosLunge.prefab")); }
    }
    private static GameObject prefab;

    public Light chaosLight;
    public CircleCollider2D atkCollider;
    public ParticleSystem effectPartSys;

    /// <summary>
    /// Default delays of 0.1 and 0.3; SetMoveTime replaces only the move delay.
    /// </summary>
    private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.1f);
    private ChaosQuickStopwatch shrinkStopwatch = new ChaosQuickStopwatch(0.3f);
    private bool moveCompleted = false;
    private bool shrinkCompleted = false;
    private Vector2 currentPosition;
    #endregion

    #region Major Functions 
    public override void Start()
    {
        base.Start();

        // Clearing both flags lets the two-phase sequence in FixedUpdate run again whenever Start
        // runs.
        moveCompleted = false;
        shrinkCompleted = false;
        moveStopwatch.IsRunning = true;
        currentPosition = transform.position;

        SoundManager.PlayWithDistAndSPR("ChaosWarble", currentPosition, 1f);
        SoundManager.PlayAudioWithDistance("ChaosBall", currentPosition, null, 24f, 0.25f);

        // The burst is emitted at the start position offset by moveVector, not at the projectile
        // itself.
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst")
            .Emit(1, currentPosition + moveVector);

        // Removing before adding keeps exactly one subscription, even if Start runs more than once
        // on this instance.
        attackBox.entityCollisionEventHandlers -= OnTargetEntHit;
        attackBox.entityCollisionEventHandlers += OnTargetEntHit;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!moveCompleted)
        {
            // This early return also skips the shrink check below, so shrinking cannot begin until
            // the move phase has ended.
            if (moveStopwatch.IsRunning) return;
            moveCompleted = true;

            ChaosBurst.Spawn(transform.position, 1);
            effectPartSys.Stop();

            shrinkStopwatch.IsRunning = true;
            anim.Play("Shrink", -1, 0f);
        }

        if (!shrinkCompleted)
        {
            // The flag is set before ResetProjectile, so the reset happens once even though
            // FixedUpdate keeps running.
            if (shrinkStopwatch.IsRunning) return;
            shrinkCompleted = true;

            ResetProjectile();
        }
    }

    public override void ResetProjectile()
    {
        // Unsubscribing first stops any hit during or after the reset from adding another DOT.
        attackBox.entityCollisionEventHandlers -= OnTargetEntHit;

        base.ResetProjectile();
        ChaosBurst.Spawn(transform.position, 2);

        SoundManager.PlayWithDistAndSPR("ChaosBall", currentPosition);
        SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, overridePitch: Random.Range(1.1f, 1.2f));
    }
    #endregion

    #region DOT
    private void OnTargetEntHit(Entity givenEnt)
    {
        // Destructibles, entities without a DOT manager, and an attack box without attack info get
        // no effect.
        if (givenEnt != null && !(givenEnt is Destructible) && givenEnt.dotManager != null
            && attackBox.atkInfo != null)
        {
            // The DOT runs one level above the lunge's skill level, so skill level 2 gives a level
            // 3 DOT.
            givenEnt.dotManager.AddDot(
                new ChaosLungeDotEffect(skillCat, skillID, skillLv + 1, givenEnt, parentEntity));
        }
    }

    /// <summary>
    /// Chaos DOT that rolls a new crit on init and on every damage tick, switching damage between a
    /// stored base value and a stored crit value.
    /// </summary>
    private class ChaosLungeDotEffect : ChaosDotEffect
    {
        public ChaosLungeDotEffect(string givenCat, string givenID, int givenLv,
            Entity givenEnt, Entity atkEnt)
            : base(givenCat, givenLv, null, null)
        {
            // The static counter is shared by all instances, so IDs cycle 1, 2, ... 998, then (998
            // + 1) % 999 = 0.
            seedValue = (seedValue + 1) % 999;

            ID = seedValue.ToString();
            category = givenCat;
            statData = StatManager.GetSkillData(category, givenID);
            skillLevel = givenLv;

            parentEntity = givenEnt;
            attackEntity = atkEnt;
            applyInstantly = true;

            dotElement = ElementType.Chaos;
            randomFacingDir = true;
        }

        //Crit
        private static int seedValue = 0;
        private int baseDmgVal;
        private int critDmgVal;
        private bool critDmgIsSet = false;

        public override void InitDotVars()
        {
            base.InitDotVars();
            atkInfo.isUltimate = true;

            // Base and crit values are captured only on the first init, so later inits never
            // multiply an already-crit damage. For example, damage 40 with modifier 1.5 stores 40
            // as base and FloorToInt(60) = 60 as crit.
            if (!critDmgIsSet)
            {
                critDmgIsSet = true;
                critDmgVal = Mathf.FloorToInt(atkInfo.critDmgModifier * atkInfo.damage);
                baseDmgVal = atkInfo.damage;
            }

            CalculateCrit();
        }

        public override void OnDamageTick()
        {
            base.OnDamageTick();
            CalculateCrit();
        }

        private void CalculateCrit()
        {
            // Random.value lies in [0, 1], so a chance of 0.25 crits about one roll in four and a
            // chance of 0 never crits.
            if (Random.value < atkInfo.critHitChance)
            {
                atkInfo.isCritical = true;
                atkInfo.damage = critDmgVal;

                // The global crit handlers are invoked only on a critical roll, and only when at
                // least one is subscribed.
                if (Attack.globalCritEventHandlers != null)
                {
                    Attack.globalCritEventHandlers(atkInfo, attackEntity, parentEntity);
                }
            }
            else
            {
                atkInfo.isCritical = false;
                atkInfo.damage = baseDmgVal;
            }
        }
    }


    #endregion

    #region Get | Set vars
    public void SetVars(string givenCat, string givenID, int givenLv, bool givenUlt, Vector2 givenVec)
    {
        skillCat = givenCat;
        skillID = givenID;
        skillLv = givenLv;
        skillUlt = givenUlt;
        attackBox.SetAttackInfo(skillCat, skillID, skillLv, skillUlt);

        // The same vector drives both the knockback direction and the projectile's movement.
        attackBox.knockbackOverwriteVector = givenVec;
        moveVector = givenVec;
    }

    public void SetMoveTime(float givenTime)
    {
        moveStopwatch.SetDelay(givenTime, false, true);
    }

    public void StopMove()
    {
        moveStopwatch.IsRunning = false;
    }

    private string skillCat = "";
    private string skillID = "";
    private int skillLv = 0;
    private bool skillUlt = false;
    #endregion
}
