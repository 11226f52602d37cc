/*
 * Runs a lightning spear that, in ricochet mode, turns its first entity hit into a chain. Start
 * subscribes HandleEntityCollision and sets the spear idle with both colliders off. The first hit
 * switches to Ricochet mode: the sprite and wall collider are hidden, it ignores reflect, negate
 * and projectile collisions, and speed rises by 25%. Each later hit draws a lightning line from
 * the previous hit point. The second hit raises the attack level once. ResetProjectile
 * unsubscribes and clears the flags, so a pooled spear starts over.
 */
using UnityEngine;

public class ShockSpear : Projectile
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ShockSpear.prefab"));
		}
	}
	private Entity lastHitEntity;
	private Vector2 targetHitPosition = Vector2.zero;
	private bool targetHit;
	private bool ricochetCalled;
	private int ricochetAtkLevel;
	private ParticleEffect lightningEmitter;

	public override void Start()
	{
		base.Start();
		if (this.ricochet)
		{
			// Removing the handler before adding it keeps a reused spear from registering it
			// twice.
			this.attackBox.entityCollisionEventHandlers -= this.HandleEntityCollision;
			this.attackBox.entityCollisionEventHandlers += this.HandleEntityCollision;
		}
		// The chain attack level is one above the level the spear was launched with.
		ricochetAtkLevel = attackBox.atkInfo.skillLevel + 1;
		SetMode();
		lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
		lightningEmitter.reqFollowTrans = true;
		lightningEmitter.Play(10f, this.wallCollider.transform.position, null, null, this.wallCollider.transform, null, 0f, true);
	}

	public override void ResetProjectile()
	{
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(20, transform.position, null, null, 0f, null);
		SoundManager.PlayAudioWithDistance("IonSpike", (Vector2)transform.position);
		this.attackBox.entityCollisionEventHandlers -= this.HandleEntityCollision;
		targetHit = false;
		ricochetCalled = false;
		base.ResetProjectile();
	}

	public void HandleEntityCollision(Entity hitEntity)
	{
		// Null hits are ignored, so they never start or extend the chain.
		if (hitEntity == null)
		{
			return;
		}
		if (!targetHit)
		{
			targetHit = true;
			SoundManager.PlayAudioWithDistance("IonSpike", (Vector2)transform.position, null, 24f, -1f, 1.2f);
			SetMode("Ricochet");
			projectileLight.SetActive(false);
			lastHitEntity = hitEntity;
			targetHitPosition = hitEntity.hurtBoxTransform.position;
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, targetHitPosition, null, null, 0f, null);
		}
		else
		{
			// The last hit entity's current position is used if it still exists; otherwise the
			// stored position stands.
			if (lastHitEntity != null)
			{
				targetHitPosition = lastHitEntity.hurtBoxTransform.position;
			}
			// The line runs from the previous hit to the new one, so the chain is drawn link by
			// link.
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(targetHitPosition, hitEntity.hurtBoxTransform.position);
			lastHitEntity = hitEntity;
			targetHitPosition = hitEntity.hurtBoxTransform.position;
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, targetHitPosition, null, null, 0f, null);
			// The level raise happens once, on the first chain hit after the initial target.
			if (!ricochetCalled)
			{
				ricochetCalled = true;
				attackBox.ChangeAttackInfoLevel(ricochetAtkLevel);
			}
		}
	}

	/// <summary>
	/// Idle is the default, so Start leaves the spear unable to hit or touch walls until another
	/// mode is set.
	/// </summary>
	public void SetMode(string mode = "Idle")
	{
		switch(mode)
		{
			case "Idle":
				attackBox.enabled = false;
				wallCollider.enabled = false;
				projectileSpriteRenderer.enabled = true;
				break;
			case "Flying":
				attackBox.enabled = true;
				wallCollider.enabled = true;
				projectileSpriteRenderer.enabled = true;
				break;
			case "Ricochet":
				wallCollider.enabled = false;
				projectileSpriteRenderer.enabled = false;
				lightningEmitter.Stop();
				ignoreReflect = true;
				ignoreNegate = true;
				ignoreProjectileCollisions = true;
				// Ricochet mode is entered only on the first hit, so this multiplier is applied
				// once per launch.
				this.moveSpeed *= 1.25f;
				break;
		}
	}
}
