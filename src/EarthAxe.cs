/*
 * Drives a thrown earth axe that lands twice. The first landing always makes a level-1 burst of
 * radius 1.5 and then rethrows the axe from that spot along atkVector. The second landing makes a
 * burst at the skill level and full radius, plus a floor crack. isFirstDrop switches between these
 * two paths and is never set back to true. SetVars, and SetFinal for the last axe, must run before
 * the first landing, because OnLanding reads everything they store. ThrowToTargetVector sets the
 * spin angles that FixedUpdate lerps through, and audioStopwatch spaces the spin sounds so one
 * plays per turn.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class EarthAxe : ThrownItem {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/ThrownItems/EarthAxe.prefab");
        }
    }

    public ParticleSystem dustTrailEmitter;

    //Variables
    private Attack burstAtk;
    private EarthBurst earthBurst;

    public Sprite[] spriteVars;

    private Vector2 currentPosition;

    private Vector2 positionOffset = Vector2.zero;

    private string skillCat = string.Empty;
    private string skillID = string.Empty;
    private int skillLv = 1;
    private bool skillUlt = false;

    private Vector2 atkVector = Vector2.zero;
    private Vector2 atkOffset = Vector2.zero;
    private float atkRange = 4;
    private float atkRadius = 2.5f;

    private bool isEmpowered = false;

    private bool isFirstDrop = true;

    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(1);

    private bool hitPit;

    //Redundancy Properties
    public bool useRedusedEffects;
    private bool isFinal;

    //Rotation Fields
    private static Vector3 leftRotation = new Vector3(0, 0, 135);
    private static Vector3 rightRotation = new Vector3(0, 0, 225);

    public override void ThrowToTargetVector(Vector2 givenPosition) {
        base.ThrowToTargetVector(givenPosition);

        // The delay is the flight time split over the turns plus one, read before rotationCount is
        // negated further down; for example, 0.3 s with 2 turns gives a spin sound every 0.1 s.
        audioStopwatch.SetDelay(calcFlightTime / (rotationCount + 1));

        // positionOffset is set in SetVars to -0.75 × atkVector, so the axe lands 0.75 units short
        // along the attack direction.
        targetPosition += positionOffset;

        reverseRotation = givenPosition.x > transform.position.x;
        if (reverseRotation) {
            startRotation = leftRotation;
            endRotation = rightRotation;

            //Flip the count
            rotationCount = -rotationCount;
        }
        else {
            startRotation = rightRotation;
            endRotation = leftRotation;
        }

        // Vector3 is a struct, so this changes a copy and leaves the static rotation fields as
        // they are. Thrown left with 2 turns, the angle goes from 225 to 135 + 720 = 855; thrown
        // right, from 135 to 225 - 720 = -495.
        endRotation.z += 360 * rotationCount;
    }

    public override void HandleRotateSprite() {
        base.HandleRotateSprite();

        // Once the stopwatch is running, the sound waits until that stopwatch has stopped again.
        if (audioStopwatch.IsRunning)
            return;

        //Play Audio
        audioStopwatch.IsRunning = true;
        // An empowered axe spins with a fixed lower pitch of 0.7–0.75.
        SoundManager.PlayAudioWithDistance("StandardSpinSingle", transform.position, overridePitch: isEmpowered ? Random.Range(0.7f, 0.75f) : SoundManager.StandardPitchRange);
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        //Rotation
        spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation, endRotation, PercentComplete);
    }
    private void LateUpdate() {
        // Above a height of 2, the sprite moves to the UI layer so the high arc draws over actors.
        if (spriteRenderer != null)
            spriteRenderer.sortingLayerName = heightLerpValue > 2f ? "UI" : "Actor";
    }

    public override void OnLanding() {
        currentPosition = transform.position;

        //Check Empty Space
        hitPit = !Globals.IsCircleClear(currentPosition, 0.25f, ChaosCollisions.layerPit);

        //Disable floor contact on initial throw
        enableFloorContactOnLanding = !isFirstDrop;
        destroyAfterLanding = !isFirstDrop;

        base.OnLanding();

        // The last landing of a final axe hides the sprite and stops the trail.
        if (destroyAfterLanding && isFinal) {
            spriteRenderer.enabled = false;
            dustTrailEmitter.Stop();
        }

        if (isFirstDrop) {
            isFirstDrop = false;

            CreateBurst(currentPosition, 1, 1.5f);
            PlayEffects(currentPosition, false);

            //Extra Params
            if (isFinal) {
                baseFlightTime = 1;
                rotationCount = 6;
                throwHeight = 6;
            }
            else {
                baseFlightTime = 0.3f;
                rotationCount = 2;
                throwHeight = isEmpowered ? 4 : 3.5f;
            }

            // For example, landing at (0,0) with atkVector (1,0), range 4 and no offset targets
            // (4,0), which the 0.75 pull-back then turns into (3.25,0).
            ThrowToTargetVector(currentPosition + atkVector * atkRange + atkOffset);
        }
        else {
            // atkRadius is 2.5 by default; SetVars sets it to 2.75 when empowered and SetFinal
            // sets it to 3, so whichever of the two ran last decides the radius.
            CreateBurst(currentPosition, skillLv, atkRadius);
            PlayEffects(currentPosition, true);
        }
    }

    //Reusable Methods
    private void CreateBurst(Vector2 givenPos, int givenLv, float givenRadius) {
        // Each call replaces earthBurst and burstAtk, so the two fields always refer to the newest
        // burst.
        earthBurst = EarthBurst.CreateBurst(givenPos, givenScale: givenRadius);

        //Reduced Effect Settings
        if (useRedusedEffects) {
            // With reduced effects, the burst's own particle emission is skipped and a single
            // fixed Emit call is used instead.
            earthBurst.skipParticleEmit = true;
            earthBurst.Emit(2, 0, 4, 2);
        }

        //Setup Attack
        burstAtk = earthBurst.attack;
        burstAtk.SetAttackInfo(skillCat, skillID, givenLv, skillUlt);
        // Knockback is forced along the throw direction rather than away from the impact.
        burstAtk.knockbackOverwriteVector = atkVector;

        //Stun Increase on Final
        if (isFinal && givenLv == 1)
            burstAtk.atkInfo.hitStunDurationModifier = 4;
    }

    private void PlayEffects(Vector2 givenPos, bool useCrack) {
        //Sound
        SoundManager.PlayWithDistAndSPR("EarthExplosion", givenPos, 0.9f);

        //Dust and Debris
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1, emitPosition: givenPos);

        // The crack appears only on the second landing, and an empowered axe leaves the larger
        // crater.
        if (!hitPit) {
            if (useCrack)
                PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, givenPos);
            PoolManager.GetPoolItem<ParticleEffect>(isEmpowered ? "FloorCraterLarge" : "FloorCrater").Emit(1, givenPos);

            CameraController.ShakeCamera();
        }
    }

    /// <summary>
    /// When givenEmp is true, spriteRenderer must already be assigned and spriteVars needs at least
    /// two entries, with index 1 holding the empowered sprite.
    /// </summary>
    public void SetVars(string givenCat, string givenID, int givenLv, bool givenUlt, bool givenEmp, float givenRange, Vector2 givenVec, Vector2 givenOffset) {
        skillCat = givenCat;
        skillID = givenID;
        skillLv = givenLv;
        skillUlt = givenUlt;
        isEmpowered = givenEmp;
        atkRange = givenRange;
        atkVector = givenVec;
        atkOffset = givenOffset;

        //Position offset
        positionOffset = -atkVector * 0.75f;

        if (isEmpowered) {
            spriteRenderer.sprite = spriteVars[1];
            atkRadius = 2.75f;
        }
    }

    public void SetFinal() {
        isFinal = true;

        destroyTime = 1.25f;
        // The scale is multiplied rather than assigned, so every extra call grows the axe by
        // another factor of 1.5.
        transform.localScale *= 1.5f;
        atkRadius = 3;

        dustTrailEmitter.gameObject.SetActive(true);
    }
}
