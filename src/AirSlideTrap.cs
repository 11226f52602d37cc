/*
 * Places a trap that arms after a short delay, then detonates once, either when an entity touches
 * its circle or when its lifetime runs out. Initialize stores the skill data, direction and owner,
 * and the empowered flag swaps in a longer life, quicker priming and a wider blast. Start reads
 * those values, so Initialize must run first for them to apply. Update handles the timeout,
 * priming and looping wind audio. Detonate plays the blast effects, fires a vacuum shot only when
 * an entity set it off, and destroys the trap a quarter second later.
 */
using System;
using UnityEngine;

public class AirSlideTrap : MonoBehaviour
{
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AirSlideTrap.prefab");
            }
            return _prefab;
        }
    }

    public void Initialize(string givenCat, string givenID, Vector2 givenVec, bool givenEmp, Entity givenEnt)
    {
        this.skillCat = givenCat;
        this.skillID = givenID;
        this.parentEnt = givenEnt;
        // The trap's own hit uses level 3; the vacuum shot below uses level 1.
        this.attack.SetAttackInfo(this.skillCat, this.skillID, 3, false);
        this.atkVec = givenVec;
        this.atkRoteVec = Globals.GetRotationVector(this.atkVec);
        this.trapSprite.transform.localEulerAngles = this.atkRoteVec;
        this.skillEmp = givenEmp;
        if (this.skillEmp)
        {
            this.lifeTime = 4f;
            this.primeTime = 0.3f;
            this.blastRadius = 1.75f;
        }
        WindBurst.CreateBurst(base.transform.position + Vector3.up * 0.9f, string.Empty, string.Empty, 1, 2f);
    }

    private void Start()
    {
        this.lifeStopwatchID = ChaosStopwatch.Begin(this.lifeTime, false, 0f, 0, 0);
        this.primeStopwatchID = ChaosStopwatch.Begin(this.primeTime, false, 0f, 0, 0);
        // Removing before adding keeps Detonate from being registered twice.
        this.attack.entityCollisionEventHandlers -= this.Detonate;
        this.attack.entityCollisionEventHandlers += this.Detonate;
        this.atkCollider.radius = this.blastRadius;
        // The circle sprite scales to a quarter of the radius: 1.25 gives 0.3125, and the
        // empowered 1.75 gives 0.4375.
        this.circleSprite.transform.localScale = new Vector3(this.blastRadius * 0.25f, this.blastRadius * 0.25f, 1f);
        SoundManager.PlayWithDistAndSPR("WindArrowStart", base.transform.position, 1f);
    }

    private void Update()
    {
        if (this.detonated)
        {
            return;
        }
        if (ChaosStopwatch.Check(this.lifeStopwatchID))
        {
            // A timeout passes null, so no vacuum shot is fired.
            this.Detonate(null);
            return;
        }
        if (!this.primed)
        {
            // Until the prime stopwatch lapses, neither the collider enabling nor the wind audio
            // below runs.
            if (!ChaosStopwatch.Check(this.primeStopwatchID))
            {
                return;
            }
            this.primed = true;
            this.anim.Play("Idle", -1, 0f);
            this.atkCollider.enabled = true;
        }
        this.HandleAudio(true);
    }

    private void Detonate(Entity givenEnt = null)
    {
        if (this.detonated)
        {
            return;
        }
        // Set first so a collision and a timeout in close succession cannot detonate twice.
        this.detonated = true;
        this.anim.Play("Detonate", -1, 0f);
        this.attack.entityCollisionEventHandlers -= this.Detonate;
        this.blastPos = base.transform.position;
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1f, -1f, new Vector3?(this.blastPos), default(Vector3?));
        // Dust goes at the trap's base; the shockwaves and vacuum shot start 0.9 units higher, and
        // the second shockwave sits one atkVec further along.
        this.blastPos += Vector2.up * 0.9f;
        if (givenEnt != null)
        {
            this.CreateVacuumShot();
        }
        PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(new int?(1), new Vector3?(this.blastPos), ParticleEffectOverrides.StartColorAlpha0p25, new Vector3?(this.atkRoteVec), 0f, null, null);
        PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(new int?(1), new Vector3?(this.blastPos + this.atkVec), ParticleEffectOverrides.StartColorAlpha0p25, new Vector3?(this.atkRoteVec), 0f, null, null);
        this.HandleAudio(false);
        SoundManager.PlayWithDistAndSPR("WindArrowStart", this.blastPos, 1f);
        if (base.gameObject != null)
        {
            UnityEngine.Object.Destroy(base.gameObject, 0.25f);
        }
    }

    /// <summary>
    /// windAudio and its stopwatch are static, so every trap shares one clip. Whichever primed trap
    /// finds the 0.25s stopwatch lapsed starts a new clip, and any detonating trap stops the
    /// current one.
    /// </summary>
    private void HandleAudio(bool status = true)
    {
        if (status)
        {
            if (windAudio == null || ChaosStopwatch.Check(audioStopwatchID))
            {
                audioStopwatchID = ChaosStopwatch.Begin(0.25f, false, 0f, 0, 0);
                windAudio = SoundManager.PlayWithDistAndSPR("WindCircle", base.transform.position, 1f);
                return;
            }
        }
        else if (windAudio != null)
        {
            windAudio.Stop();
            windAudio = null;
        }
    }

    private void CreateVacuumShot()
    {
        VacuumShot vacuumShot = (VacuumShot)Projectile.CreateProjectile(this.parentEnt, VacuumShot.Prefab, new Vector3?(this.blastPos), new Quaternion?(Globals.GetRotationQuaternion(this.atkVec)), null);
        vacuumShot.attackBox.SetAttackInfo(this.skillCat, this.skillID, 1, false);
        vacuumShot.moveVector = this.atkVec;
        // Empowered traps fire a shot scaled by 1.75 instead of 1.25.
        vacuumShot.transform.localScale *= (this.skillEmp ? 1.75f : 1.25f);
        SoundManager.PlayWithDistAndSPR("VacuumShot", base.transform.position, 1f);
    }

    private static GameObject _prefab;

    public Animator anim;

    private static AudioSource windAudio;

    private static int audioStopwatchID;

    public Attack attack;

    public CircleCollider2D atkCollider;

    public SpriteRenderer circleSprite;

    public SpriteRenderer trapSprite;

    private int lifeStopwatchID;

    private int primeStopwatchID;

    private bool primed;

    private bool detonated;

    private Vector2 blastPos;

    private Vector2 atkVec;

    private Vector3 atkRoteVec;

    private string skillCat;

    private string skillID;

    private bool skillEmp;

    private Entity parentEnt;

    private float lifeTime = 2.5f;

    private float primeTime = 0.5f;

    private float blastRadius = 1.25f;
}
