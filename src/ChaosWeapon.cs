/*
 * A summoned elemental weapon that hovers near a followed transform, then flies off and ends in an
 * element-specific burst. SetVars supplies the skill, the transform to follow, a lifetime, and
 * element and slot indexes. Start runs InitElement, which chooses the sprite, ElementType, spin
 * and attached effects. Until release, FixedUpdate steers it toward the followed transform plus
 * the offset set by UpdateOffset. FireWeapon, or ResetProjectile when the lifetime ends unfired,
 * starts a timed move to a release point. When that lerp completes, the attack is armed and the
 * weapon flies along the release vector for 0.35. The next ResetProjectile spawns the burst.
 */
#region Using...
using UnityEngine;

using Chaos.AnimatorExtensions;
#endregion

public class ChaosWeapon : Projectile
{
    #region Variables
    public static GameObject Prefab
    {
        //change this to your folder path if needed
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosWeapon.prefab")); }
    }
    private static GameObject prefab;

    public Movement movement;

    /// <summary>
    /// Indexed by eleIndex; per the switch comments, 0 metal, 1 fire, 2 wind, 3 earth, 4 lightning,
    /// 5 ice, 6 chaos.
    /// </summary>
    public Sprite[] eleSprites;

    private ParticleEffect lightningEffect;
    private ParticleEffect iceEffect;

    public GameObject fireEffectObj;
    public GameObject windEffectObj;

    /// <summary>
    /// Once true, FixedUpdate stops following and runs the release lerp, and ResetProjectile spawns
    /// the burst instead of firing.
    /// </summary>
    public bool releaseQueued = false;

    private ElementType currentElement = ElementType.Chaos;
    private string skillCat;
    private string skillID;
    private int eleIndex;
    private int posIndex;

    private Transform followTrans;
    private Vector3 followVec;
    private Vector3 followOffset;
    private Vector2 relPos;
    private Vector2 relVec;
    private float relTime;
    /// <summary>
    /// Returned by ChaosStopwatch.Begin; its time percentage is the t value of the release lerp.
    /// </summary>
    private int relStopwatchID;
    private float relLerpValue;
    private bool relCompleted = false;

    private Vector3 startRoteVec;
    private Vector3 endRoteVec;

    private bool spawnAnimPlayed = false;

    private bool isBladeRight = true;
    #endregion

    #region Major Functions
    public override void Start()
    {
        InitElement();
        base.Start();
    }

    public void InitElement()
    {
        // eleIndex must be a valid index into eleSprites, so SetVars has to run before Start.
        projectileSpriteRenderer.sprite = eleSprites[eleIndex];

        // Metal, wind and ice spin. Metal and chaos keep the default ElementType.Chaos, and an
        // index outside 0 to 6 changes nothing but the sprite.
        switch (eleIndex)
        {
            //metal
            case 0:
                rotation = true;
                break;
            // fire
            case 1:
                currentElement = ElementType.Fire;
                fireEffectObj.SetActive(true);
                break;
            // wind
            case 2:
                currentElement = ElementType.Air;
                rotation = true;
                windEffectObj.SetActive(true);
                break;
            // earth
            case 3:
                currentElement = ElementType.Earth;
                break;
            // lightning
            case 4:
                currentElement = ElementType.Lightning;
                // Pooled effects follow this transform until ResetProjectile detaches and stops
                // them.
                lightningEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
                lightningEffect.followTransform = transform;
                lightningEffect.reqFollowTrans = true;
                lightningEffect.Play(5, null, ParticleEffectOverrides.RadiusZero);
                break;
            // ice
            case 5:
                currentElement = ElementType.Water;
                rotation = true;
                iceEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
                iceEffect.followTransform = transform;
                iceEffect.reqFollowTrans = true;
                iceEffect.Play(5);
                break;
            // chaos
            case 6:
                break;
        }
    }

    public override void Update()
    {
        base.Update();

        //idle
        if (!spawnAnimPlayed && anim.AnimPlayed(1f))
        {
            // After the spawn animation has played, Idle starts at a random point and speed so
            // that several weapons do not bob in step.
            spawnAnimPlayed = true;
            anim.Play("Idle", -1, Random.value);
            anim.AdjustAnimSpeed("Idle", Random.Range(0.75f, 1.625f));
        }
    }

    public override void FixedUpdate()
    {
        // The base projectile update runs only after the release lerp has completed.
        if (relCompleted)
        {
            base.FixedUpdate();
        }
        //moving back
        else if (releaseQueued)
        {
            relLerpValue = ChaosStopwatch.GetTimePercentage(relStopwatchID);
            // Lerping from the current position with a rising t eases the motion, and it lands
            // exactly on relPos when t reaches 1.
            transform.position = Vector2.Lerp(transform.position, relPos, relLerpValue);

            if (rotation)
            {
                projectileSprite.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, rotationVector, relLerpValue);
            }
            else
            {
                //pointing to the end
                transform.localEulerAngles = Vector3.Lerp(startRoteVec, endRoteVec, relLerpValue * 1.25f);
            }

            // One-time arming: the weapon takes its flight direction and level 1 attack info,
            // enables its colliders, disappears on hit and gets 0.35 of flight time.
            if (relLerpValue >= 1f)
            {
                relCompleted = true;

                moveVector = relVec;
                attackBox.SetAttackInfo(skillCat, skillID, 1, false);
                attackBox.collider.enabled = true;
                wallCollider.enabled = true;
                disableOnHit = true;
                flyTime = 0.35f;
                RefreshFlightTime();
                PlayShootEffects();

                if (rotation)
                {
                    // In flight the spin runs at the full rate per second, not the relTime-scaled
                    // amount used while releasing.
                    rotationVector = new Vector3(0, 0, rotationsPerSecond * 360f);
                }
            }

            anim.Play("Attack", -1, 0f);
        }
        else if (followTrans != null)
        {
            movement.MoveToTarget(followTrans.position + followOffset);
        }
    }

    public override void ResetProjectile()
    {
        if (!releaseQueued)
        {
            // An unfired weapon fires itself from where it stands. For example, followVec (1,0)
            // with followOffset (0,2) gives (1,-0.5), normalized to about (0.894,-0.447).
            FireWeapon(transform.position, (followVec - followOffset * 0.25f).normalized);
            return;
        }

        base.ResetProjectile();

        // Elements 1 to 5 hand the burst an element-suffixed ID, such as skillID + "Fire"; metal
        // and chaos keep the plain ID.
        if (eleIndex > 0 && eleIndex < 6)
        {
            skillID += currentElement.ToString();
        }
        Vector2 skillVec = transform.position;

        ElementalBurst newBurst;

        // The default branch catches chaos and any index outside 0 to 5.
        switch (eleIndex)
        {
            //metal
            case 0:
                newBurst = NeutralBurst.CreateBurst(
                    skillVec, skillCat, skillID, 3);
                SoundManager.PlayWithDistAndSPR("MetalBreak", skillVec);
                break;
            // fire
            case 1:
                newBurst = FlameBurst.CreateBurst(
                    skillVec, skillCat, skillID, 1);
                SoundManager.PlayWithDistAndSPR("FireArcEnd", skillVec);
                if (fireEffectObj != null)
                {
                    fireEffectObj.SetActive(false);
                }
                break;
            // wind
            case 2:
                newBurst = WindBurst.CreateBurst(
                    skillVec, skillCat, skillID, 1);
                SoundManager.PlayWithDistAndSPR("WindBlastDeep", skillVec, 1.1f);
                if (windEffectObj != null)
                {
                    windEffectObj.SetActive(false);
                }
                break;
            // earth
            case 3:
                newBurst = EarthBurst.CreateBurst(
                    skillVec, skillCat, skillID, 1);
                SoundManager.PlayWithDistAndSPR("ChessPiece", skillVec);
                break;
            // lightning
            case 4:
                newBurst = LightningBurst.CreateBurst(
                    skillVec, skillCat, skillID, 1, 2.5f, false);
                SoundManager.PlayWithDistAndSPR("LightningBurst", skillVec);
                if (lightningEffect != null)
                {
                    lightningEffect.followTransform = null;
                    lightningEffect.reqFollowTrans = false;
                    lightningEffect.Stop();
                }
                break;
            // ice
            case 5:
                newBurst = IceBurst.CreateBurst(
                    skillVec, skillCat, skillID, 1);
                SoundManager.PlayWithDistAndSPR("IceExplode", skillVec);
                if (iceEffect != null)
                {
                    iceEffect.followTransform = null;
                    iceEffect.reqFollowTrans = false;
                    iceEffect.Stop();
                }
                break;
            //chaos
            default:
                newBurst = ChaoticBurst.CreateBurst(
                    skillVec, skillCat, skillID, 2);
                SoundManager.PlayWithDistAndSPR("ChaosShot", skillVec);
                break;
        }

        // Burst knockback points along the release direction.
        newBurst.attack.knockbackOverwriteVector = relVec;
    }

    public void SetVars(string givenCat, string givenID, Transform givenTrans, float givenDur, int givenEleIndex, int givenPosIndex)
    {
        skillCat = givenCat;
        skillID = givenID;
        followTrans = givenTrans;
        flyTime = givenDur;
        eleIndex = givenEleIndex;
        posIndex = givenPosIndex;
    }

    public void UpdateOffset(Vector2 givenVec)
    {
        followVec = givenVec;
        // The offset is twice the circle vector the helper returns for slot posIndex - 3 of 16,
        // built around the reverse of givenVec.
        followOffset = Globals.GetRotatedCircleVector(16, posIndex - 3, -givenVec) * 2;
        // The weapon faces left whenever givenVec points left.
        SetDirection(givenVec.x < 0);
    }

    public void FireWeapon(Vector2 givenPos, Vector2 givenVec)
    {
        releaseQueued = true;
        // The release lasts a random 0.45 to 0.55, which also scales the spin below.
        relTime = Random.Range(0.45f, 0.55f);
        relStopwatchID = ChaosStopwatch.Begin(relTime);
        // From ResetProjectile, givenPos equals the current position, so the direction is the zero
        // vector (Unity normalizes it to zero) and relPos is the current position.
        relPos = givenPos + (givenPos - (Vector2)transform.position).normalized * 0.8f;
        // Aims from relPos toward the point 6 units along givenVec from givenPos.
        relVec = (givenPos + givenVec * 6f - relPos).normalized;
        startRoteVec = transform.localEulerAngles;
        endRoteVec = Globals.GetRotationVector(relVec);
        // Adds a full turn in the direction the angle already moves. For example, a start of 10
        // and an end of 90 becomes 450, so the lerp turns 440 degrees.
        endRoteVec.z += endRoteVec.z - startRoteVec.z > 0 ? 360 : -360;
        RefreshFlightTime();
        SetDirection(relVec.x < 0);

        if (rotation)
        {
            // The spin covers exactly the release time, for example 2 rotations per second over
            // 0.5 gives 360 degrees.
            rotationVector = new Vector3(0, 0, rotationsPerSecond * 360f * relTime);
            SoundManager.PlayAudioWithDistance("StandardSpin", transform.position);
        }
        else
        {
            SoundManager.PlayWithDistAndSPR("StandardSpinSingle", transform.position, 0.9f);
        }
    }

    /// <summary>
    /// One-shot particles and a sound for the moment of launch, chosen by eleIndex, aimed along
    /// relVec where the effect takes a rotation.
    /// </summary>
    private void PlayShootEffects()
    {
        Vector2 skillVec = transform.position;
        switch (eleIndex)
        {
            //metal
            case 0:
                PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter")
                    .Emit(6, skillVec);
                SoundManager.PlayAudioWithDistance("StandardHeavySwing", skillVec);
                break;
            // fire
            case 1:
                PoolManager.GetPoolItem<FireBurst>()
                .EmitSingle(particleCount: 3, position: skillVec, localEulerAngles: Globals.GetRotationVector(relVec));
                SoundManager.PlayAudioWithDistance("FireballCast", skillVec);
                break;
            // wind
            case 2:
                PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst")
                .Emit(1, skillVec, ParticleEffectOverrides.StartLifeTime0p5, Globals.GetRotationVector(relVec));
                SoundManager.PlayWithDistAndSPR("WindBlastSharp", skillVec, 1.1f);
                break;
            // earth
            case 3:
                PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect")
                    .EmitSingle(RockDebrisType.Default, 4, skillVec, null, Globals.GetRotationVector(relVec));
                SoundManager.PlayAudioWithDistance("ThrowBoulder", skillVec);
                break;
            // lightning
            case 4:
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect")
                .Emit(4, skillVec);
                SoundManager.PlayWithDistAndSPR("TeleStrike", skillVec, 1.25f);
                break;
            // ice
            case 5:
                PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
                .Emit(6, skillVec);
                SoundManager.PlayWithDistAndSPR("FrostSwing", skillVec);
                break;
            //chaos
            case 6:
                PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst")
                .Emit(2, skillVec);
                SoundManager.PlayWithDistAndSPR("ChaosBeamStart", skillVec);
                break;
        }
    }

    //direction stuff
    private void SetDirection(bool givenIsLeft)
    {
        //direction stuff = left
        if (givenIsLeft)
        {
            // Scale is written only when the facing changes. Left flips X through
            // Globals.Vector3NegativeX, and right restores Vector3.one, which also resets any
            // other scale.
            if (isBladeRight)
            {
                isBladeRight = false;
                transform.localScale = Globals.Vector3NegativeX;
            }
        }
        //direction stuff = right
        else
        {
            if (!isBladeRight)
            {
                isBladeRight = true;
                transform.localScale = Vector3.one;
            }
        }
    }
    #endregion
}
