/*
 * Drives a lightning dart that, in bounce mode, changes direction on each hit instead of ending.
 * HandleCollision counts bounces and picks a random nearby target to aim at, or a mostly backward
 * random direction if none is found. OnRicochet speeds the dart up on its first bounce only.
 * ResetProjectile plays the burst effects and detaches the dart's light particles. It also clears
 * the first-bounce flag, so a pooled dart starts fresh when reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShockDart : Projectile
{
	private static GameObject prefab;
	public ParticleSystem lightPartSys;
	public static GameObject Prefab
	{
		get
		{
			// The prefab is loaded on first access and cached in a static field, so every instance
			// shares one load.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ShockDart.prefab"));
		}
	}

	public override void Start()
	{
		base.Start();
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, base.transform.position, null, null, 0f, null);
		SoundManager.PlayWithDistAndSPR("ShockDart", (Vector2)base.transform.position, 1f);
	}

	public override void ResetProjectile()
	{
		if (lightPartSys != null)
		{
			lightPartSys.Stop();
			lightPartSys.transform.SetParent(null);
			// The particle system is unparented first so its particles can fade while this object
			// is recycled. Once destroyed, Unity's null check treats the field as null, so later
			// resets skip this block.
			Destroy(lightPartSys.gameObject, 0.25f);
		}
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, base.transform.position, null, null, 0f, null);
		SoundManager.PlayWithDistAndSPR("LightningBurst", (Vector2)base.transform.position, 1.25f);
		this.targetHit = false;
		base.ResetProjectile();
	}

	/// <summary>
	/// Puts the dart into bounce mode: hits no longer end it, at 28 speed and 0.4 s per flight leg.
	/// </summary>
	public void InitBounce()
	{
		disableOnHit = false;
		ricochet = true;
		moveSpeed = 28f;
		flyTime = 0.4f;
	}

	private List<GameObject> targetList;
	public override void HandleCollision(Collider2D other)
	{
		if (other.transform.parent != null && !IsParentObject(other.gameObject))
		{
			// A hit with zero calculated damage ends the dart even in bounce mode.
			if (this.disableOnHit || this.calculatedDamage == 0)
			{
				this.flagForReset = true;
				return;
			}
			else if (this.ricochet && this.ricochetAmount > 0)
			{
				this.ricochetCounter++;
				// Once the count reaches ricochetAmount, the flight stopwatch is stopped and no
				// new direction is chosen.
				if (this.ricochetCounter >= this.ricochetAmount)
				{
					ChaosStopwatch.Stop(this.flyStopwatchID);
					return;
				}
				else
				{
					// The search centre sits 0.4 of the ricochet radius ahead along the current
					// heading.
					this.targetList = Entity.GetAllTargetsInRange(this.targetGroup, (Vector2)this.transform.position + this.moveVector * this.ricochetRadius * 0.4f, this.ricochetRadius, false, null, other.transform.parent.gameObject, true, ChaosCollisions.layerUpperWallAndObst);
					if (this.targetList != null && this.targetList.Count > 0)
					{
						this.nextTargetInfo = Entity.GetTargetInfoFromObject(this.targetList[UnityEngine.Random.Range(0, this.targetList.Count)]);
					}
					else
					{
						this.nextTargetInfo = null;
					}
					// OnRicochet runs before the stopwatch refresh, so the first bounce already
					// uses its shorter 0.25 s flight time.
					this.OnRicochet();
					ChaosStopwatch.Refresh(this.flyStopwatchID, this.flyTime);
					this.isPointedAtMoveVector = false;
					// With no target, subtracting twice the heading sends the dart backward. For
					// example, with heading (1,0), any point in the unit circle minus (2,0) has x
					// between -3 and -1.
					this.moveVector = ((this.nextTargetInfo != null) ? (Vector2)(this.nextTargetInfo.hurtBoxPosition - this.transform.position).normalized : (UnityEngine.Random.insideUnitCircle - this.moveVector * 2f).normalized);
					this.attackBox.knockbackOverwriteVector = this.moveVector;
				}
			}
		}
	}

	private bool targetHit;
	public override void OnRicochet()
	{
		// This flag makes the speed boost happen once per launch.
		if (this.targetHit)
		{
			return;
		}
		this.targetHit = true;
		this.moveSpeed = 40f;
		this.flyTime = 0.25f;
	}
}
