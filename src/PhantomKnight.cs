/*
 * Summons a phantom knight that charges at enemies close to its owner and strikes several times,
 * with the strike count set by skillLevel, before dissolving. Update gates each charge on the
 * charge animation, skips one frame, picks a target, and starts a failsafe timer. FixedUpdate then
 * moves the knight to the target and, on arrival, plays the attack and arms the hitbox. Back in
 * Update, after the attack animation reaches dashAnimThreshold, hitCount is decremented and the
 * cycle either resets or ends. Every exit path goes through DestroyKnight, which plays effects and
 * lets destroyStopwatch delay the actual Destroy.
 */
using UnityEngine;
using Rewired;
using Rewired.Data;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;

public class PhantomKnight : Entity
{
    public string skillID = string.Empty;

    public int skillLevel;
    [HideInInspector] public List<GameObject> playerSummonsList;
    [HideInInspector] public GameObject parentObj;
    public float targetRange = 12f;
    public bool isUltimate;

    public Entity targetEntity;
    private bool moveDone;
    private bool frameSkipped;
    private bool dashStarted;
    /// <summary>
    /// This default is replaced in Start by SetElementParams.
    /// </summary>
    private int hitCount = 3;

    float failSafeTime = 2f;
    /// <summary>
    /// Restarted when each charge begins. If FixedUpdate has not reached the target when it stops,
    /// after 2 s, the knight is dismissed.
    /// </summary>
    ChaosQuickStopwatch failSafeTimer;

    public float chargeAnimThreshold = 1f;
    public float chargeAnimStartTime = 0.25f;
    float dashAnimThreshold = 0.75f;

    private static GameObject prefab;
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/Effects/PhantomKnight.prefab")); } }

    NumVarStatMod finalAtkMoveSpeedMod;
    NumVarStatMod firstAtkMoveSpeedMod;
    Vector3 BodyPos { get { return transform.position + Vector3.up; } }
    /// <summary>
    /// Sets the 0.35 s pause between DestroyKnight and the real Destroy, so the charge pose and
    /// effects can play.
    /// </summary>
    ChaosQuickStopwatch destroyStopwatch = new ChaosQuickStopwatch (0.35f);
    bool destroyQueued;

    public override void Awake ()
    {
        disablePreventFallCollider = true;
        // Applied on arrival at a target as a speed override of 50; Update removes both mods once
        // the strike animation passes its threshold.
        finalAtkMoveSpeedMod = new NumVarStatMod ("PhantomKnightFinalAtkMoveSpeedMod", 50f, 10, VarStatModType.Override, false);
        firstAtkMoveSpeedMod = new NumVarStatMod ("PhantomKnightFirstAtkMoveSpeedMod", 5f, 10, VarStatModType.Override, false);
        failSafeTimer = new ChaosQuickStopwatch (failSafeTime);
        base.Awake ();
    }

    public override void Start ()
    {
        base.Start ();

        // Maps skill levels 1 to 5 onto cases 0 to 4. For example, level 2 gives a white tint, 6
        // strikes and a 0.5 threshold, while any other level keeps the base colour with 4 strikes.
        SetElementParams (skillLevel - 1);
        spriteRenderer.material.SetColor ("_OutlineColor", new Color (1f, 1f, 1f, 0.2f));
        movement.moveSpeedStat.SetInitialBaseValue (18f);

        // The first charge begins only when this animation passes chargeAnimThreshold, so
        // chargeAnimStartTime shortens the initial wait.
        anim.Play ("ChargeAlt", -1, chargeAnimStartTime);
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosLightningBurst").Emit (4, BodyPos);
    }

    void SetElementParams (int givenIndex)
    {
        switch (givenIndex) {
            case 0:
                spriteRenderer.color = new Color (1f, 0.4f, 0f, 0.4f);               
                hitCount = 3;
                dashAnimThreshold = 1.25f;
                break;
            case 1:
                spriteRenderer.color = new Color (1f, 1f, 1f, 0.4f);          
                hitCount = 6;
                dashAnimThreshold = 0.5f;
                break;
            case 2:
                spriteRenderer.color = new Color (0.4f, 0.4f, 0.2f, 0.4f);
                hitCount = 3;
                dashAnimThreshold = 1.375f;
                break;
            case 3:
                spriteRenderer.color = new Color (1f, 1f, 0f, 0.4f);          
                hitCount = 4;
                dashAnimThreshold = 0.625f;
                break;
            case 4:
                spriteRenderer.color = new Color (0f, 1f, 1f, 0.4f);
                hitCount = 5;
                dashAnimThreshold = 0.7f;
                break;
            default:
                hitCount = 4;
                dashAnimThreshold = 0.625f;
                break;
        }
    }

    public override void Update ()
    {

        // While a destroy is pending, the rest of Update is skipped. Unity defers Destroy to the
        // end of the frame, so the BodyPos reads for the effects that follow still work.
        if (destroyQueued) {
            if (!destroyStopwatch.IsRunning && gameObject != null) {
                Destroy (gameObject);
                PoolManager.GetPoolItem<ParticleEffect> ("ChaosChargeEffect").Emit (3, BodyPos, ParticleEffectOverrides.StartLifeTime0p25);
                PoolManager.GetPoolItem<AnimEffect> ("ChaosPortal").Play (BodyPos, "Depart", 0f, new Vector2 (), 1f, 1f, new Vector3 (0f, 0f, Random.Range (0f, 360f)));
                SoundManager.PlayAudioWithDistance ("EnemyDead", BodyPos, null, 24f, -1f, Random.Range (1.1f, 1.2f));
            }
            return;
        }

        base.Update ();

        // If the owner is gone, the knight is dismissed and does no further targeting.
        if (parentObj == null) {
            DestroyKnight ();
            return;
        }

        if (!dashStarted) {
            if (anim.AnimPlayed (chargeAnimThreshold)) {
                // Waits one extra frame after the threshold before the charge starts.
                if (!frameSkipped) {
                    frameSkipped = true;
                    return;
                }

                dashStarted = true;
                failSafeTimer.IsRunning = true;
                // This has no effect while targetEntity is still set, so consecutive strikes stay
                // on the same enemy until it is gone.
                AquireTarget ();

                if (targetEntity == null) {
                    DestroyKnight ();
                    return;
                }

                anim.Play ("Dash",-1 , 0f);
                frameSkipped = false;
                PoolManager.GetPoolItem<DashAirBurst> ().Burst (BodyPos, (targetEntity.transform.position - transform.position).normalized);
                SoundManager.PlayAudioWithDistance ("StandardDash", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            } else
                return;
        } else {
            // If the target disappears mid-charge, the search runs again; the knight is dismissed
            // only if no enemy remains.
            if (targetEntity == null) {
                AquireTarget ();

                if (targetEntity == null) {
                    DestroyKnight ();
                    return;
                }
            }
        }
            
        if (moveDone) {
            // After one skipped frame, the strike waits for the attack animation to reach
            // dashAnimThreshold before counting. With hitCount 3, the third completed strike
            // dismisses the knight.
            if (!frameSkipped)
                frameSkipped = true;
            else if (anim.AnimPlayed (dashAnimThreshold)) {
                movement.moveSpeedStat.RemoveMod (firstAtkMoveSpeedMod);
                movement.moveSpeedStat.RemoveMod (finalAtkMoveSpeedMod);
                hitCount--;

                if (hitCount <= 0)
                    DestroyKnight ();
                else
                    Reset ();
            }

            return;
        }
    }

    void Reset ()
    {
        // Clearing these flags sends the next Update back to the charge gate, which now tests
        // chargeAnimThreshold against the attack animation still playing.
        dashStarted = false;
        frameSkipped = false;
        moveDone = false;
    }

    void DestroyKnight ()
    {
        // Repeated calls are ignored so the effects and timer start only once.
        if (destroyQueued)
            return;

        destroyQueued = true;
        destroyStopwatch.IsRunning = true;
        anim.Play ("Charge", -1, 0.4f);
        movement.EndMovement ();
        PoolManager.GetPoolItem<ParticleEffect> ("ChaosLightningBurst").Emit (5, BodyPos);
        SoundManager.PlayAudioWithDistance ("ChaosLightningCrackle", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }

    public void AquireTarget ()
    {
        if (targetEntity != null)
            return;
        
        // Picks the closest enemy within targetRange of the owner, or of the knight itself once
        // the owner is gone.
        TargetInfo tInfo = GetClosestTarget (GameController.enemies, parentObj == null ? transform.position : parentObj.transform.position, targetRange, false, playerSummonsList, parentObj, true, ChaosCollisions.layerAllWallAndObst);

        if (tInfo != null)
            targetEntity = tInfo.entity;
    }

    public override void FixedUpdate ()
    {
        // Moves only during a charge that has not yet arrived.
        if (targetEntity == null || !dashStarted || moveDone)
            return;

        FaceTarget (targetEntity.transform.position);

        if (movement.MoveToTarget (targetEntity.transform)) {
            FaceTarget (targetEntity.transform.position, 4);
            moveDone = true;
            movement.EndMovement ();
            // On arrival, the strike plays in the current facing direction and the hitbox is armed
            // at this skill level before the speed override is applied.
            anim.PlayDirectional ("Attack" + facingDirection, -1, 0.45f);
            attack.SetAttackInfo (skillCategory, skillID, skillLevel, isUltimate);
            movement.moveSpeedStat.AddMod (finalAtkMoveSpeedMod);
            movement.MoveToMoveVector (0f);
        } else {
            // If the target has not been reached before the failsafe runs out, the knight is
            // dismissed.
            if (!failSafeTimer.IsRunning)
                DestroyKnight ();
        }
    }

}
