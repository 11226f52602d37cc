/*
 * Orbits followTrans until it strikes a target, then flies straight and ricochets to the closest
 * unhit target within ricochetRadius. When no next target exists, it homes back toward followTrans
 * until it is within the orbit radius and then resumes orbiting. The spin sound is held in a
 * static field, so every instance shares one audio source.
 */
using UnityEngine;

public class VoltSplinterProjectile : Projectile {
    #region Members
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/VoltSplinterProjectile.prefab");
            }
            return prefab;
        }
    }

    public Transform followTrans;
    public bool clockwiseOrbit = true;
    private float orbitRadiusSquared;
    private Vector2 distanceVector;
    private bool isOrbiting;
    public Movement movement;
    private bool targetHit;
    private static AudioSource spinAudio;
    public Transform trailTrans;
    #endregion
    public override void Awake() {
        base.Awake();
        movement = GetComponent<Movement>();
    }
    public override void Start() {
        base.Start();
        if (followTrans != null) {
            movement.InitOrbitAngle(
                (Vector2)(transform.position - followTrans.position).normalized, clockwiseOrbit);
            PlaySpinAudio();
        }
        // The squared radius lets FixedUpdate compare against sqrMagnitude without a square root.
        orbitRadiusSquared = movement.orbitRadius * movement.orbitRadius;
        isOrbiting = true;
    }
    public override void FixedUpdate() {
        // While a ricochet is in flight, base movement drives the projectile; otherwise it orbits
        // or homes in on followTrans.
        if (targetHit) {
            base.FixedUpdate();
        } else if (followTrans != null) {
            if (isOrbiting) {
                movement.OrbitTarget(followTrans.position);
                PlaySpinAudio();
            } else {
                distanceVector = followTrans.position - transform.position;
                // Homes in while outside the orbit: with radius 2 (squared 4), an offset of (3, 0)
                // has squared length 9 and keeps it moving. Once it is inside, the orbit restarts
                // at this object's current angle around followTrans.
                if (distanceVector.sqrMagnitude > orbitRadiusSquared) {
                    movement.moveVector = distanceVector.normalized;
                    movement.MoveToMoveVector(0);
                } else {
                    isOrbiting = true;
                    movement.InitOrbitAngle(-distanceVector.normalized);
                }
            }
        }
        // The trail faces the orbit tangent while orbiting, the ricochet direction after a hit,
        // and the homing direction otherwise.
        trailTrans.localEulerAngles = Globals.GetRotationVector(isOrbiting ? Globals.GetPerpendicular(movement.orbitVector) 
            : targetHit ? moveVector : movement.moveVector);
    }

    /// <summary>
    /// Handles a hit target
    /// </summary>
    public override void HandleCollision(Collider2D other) {
        // Ignores colliders that have no parent and any that belong to its own parent object.
        if (other.transform.parent != null && !IsParentObject(other.gameObject)) {
            targetHit = true;
            isOrbiting = false;
            if (impactAudioID != string.Empty) {
                SoundManager.PlayAudioWithDistance(impactAudioID, transform.position, null, 24f, -1, 1f, false);
            }
            ricochetCounter++;
            // Reaching the ricochet limit or having zero damage ends the projectile.
            if (ricochetCounter >= ricochetAmount || calculatedDamage == 0) {
                ResetProjectile();
                return;
            } else {
                TargetsHitList.Add(other.transform.parent.gameObject);
                nextTargetInfo = Entity.GetClosestTarget(targetGroup, transform.position, ricochetRadius, false, TargetsHitList,
                    null, true, ChaosCollisions.layerUpperWallAndObst);
                if (nextTargetInfo == null) {
                    // With no further target it goes back to homing on followTrans, and clearing
                    // the list lets earlier targets be hit again.
                    targetHit = false;
                    TargetsHitList.Clear();
                } else {
                    //Resets flight time, set move vector, sets isPointed at moveVector to false, so the rotation
                    //will still be dependent on the orbit vector
                    ChaosStopwatch.Refresh(flyStopwatchID, flyTime);
                    moveVector = (nextTargetInfo.hurtBoxPosition - transform.position).normalized;
                    attackBox.atkInfo.knockbackOverwrite = true;
                    attackBox.knockbackOverwriteVector = moveVector;
                    isPointedAtMoveVector = false;
                }
            }
        }
    }
    public override void ResetProjectile() {
        base.ResetProjectile();
        // Stops the shared spin sound, which also silences it for any other splinter using it.
        if (spinAudio != null) {
            spinAudio.Stop();
        }
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, transform.position, null);
    }

    private void PlaySpinAudio() {
        spinAudio = SoundManager.PlayIfNotPlaying("LightningPinball", spinAudio, followTrans, false);
    }
}
