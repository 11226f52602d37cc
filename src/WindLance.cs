/*
 * A lance projectile that grabs the first non-destructible entity its attack box touches and drags
 * it along dragVector at the lance's speed while it stays within 2.5 units. A second contact, or a
 * target that ignores grabs or knockback, ends the lance. Ending through ResetProjectile releases
 * a wind burst near the tip, while CancelLance ends it without one. Activate turns on the attack
 * and wall colliders.
 */
using UnityEngine;

public class WindLance : Projectile {
	private static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindLance.prefab")); }
	}

    private Entity hitEntity;

	private bool targetHit;

	public Vector2 dragVector;

	public Collider2D attackCol;
	public Collider2D wallCol;

	private Vector2 burstPos;
	private Vector3 effectRotationVec;

	public override void Start() {
		base.Start();

		attackBox.entityCollisionEventHandlers += GrabTargetOnContact;

		SoundManager.PlayAudioWithDistance("WindWindup", (Vector2) transform.position);
        
        effectRotationVec =  Globals.GetRotationVector(dragVector);

        // Three bursts are spread along the drag direction, at 1 and 1.5 dragVector lengths ahead
        // of the lance and at the lance itself.
        PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position + (Vector3) dragVector, null, effectRotationVec);
		PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position + (Vector3) dragVector * 1.5f, null, effectRotationVec);
        PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position, null, effectRotationVec);
	}

	public override void Update() {
		// The velocity is overwritten only while the target is close, so a target that ends up
		// more than 2.5 units away is no longer dragged.
		if(hitEntity != null && hitEntity.hurtBoxTransform != null && Vector2.Distance(hitEntity.hurtBoxTransform.position, transform.position) < 2.5f) {
			hitEntity.rigidbody2D.velocity = dragVector * moveSpeed;
		}

		base.Update();
	}

	public override void ResetProjectile() {
		base.ResetProjectile();

		// The burst needs the attack info's skill category and ID; without attack info, only the
		// base reset happens.
		if(attackBox.atkInfo != null) {
            burstPos = (Vector2) transform.position + moveVector;
			WindBurst.CreateBurst(burstPos, 
				attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 2, 2.5f);
			PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, burstPos);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.75f, -1f, -1f, (Vector3?)burstPos);

			SoundManager.PlayAudioWithDistance("WindArrowEnd", (Vector2) transform.position, null, 24, -1f, 0.85f);
        }
	}

	public void CancelLance() {
		base.ResetProjectile();
	}

	public void Activate() {
        attackCol.enabled = true;
        wallCol.enabled = true;
    }

	void GrabTargetOnContact(Entity givenEntity) {
		if(givenEntity == null || givenEntity is Destructible)
			return;
			
		// After a grab, any further contact ends the lance. A target whose health ignores grabs or
		// knockback also ends it, while entities without health can still be grabbed.
		if(targetHit || (givenEntity.health != null && (givenEntity.health.ignoreGrab || givenEntity.health.IgnoreKnockback))) {
			 ResetProjectile();
			 return;
		}

        targetHit = true;
        hitEntity = givenEntity;
    }
}
