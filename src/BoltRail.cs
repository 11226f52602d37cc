/*
 * A lightning melee strike drawn between the start and end transforms. Its collider stays enabled
 * only for the first physics steps. FixedUpdate skips its first call and disables attackCol on the
 * second. If addLightningBurst is set, the first collision shakes the camera. When empowered it
 * spawns a 2.5-radius circle attack whose hits each get a chained line and burst. Otherwise it
 * spawns a single LightningBurst.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoltRail : MeleeAttackObject
{
	private static GameObject prefab;

	[HideInInspector] public bool isEmpowered = false;
	[HideInInspector] public bool addLightningBurst = false;
	[HideInInspector] public string category;
	[HideInInspector] public string burstSkillID;
	public Transform start;
	public Transform end;

	Vector2 collisionLocation = Vector2.zero;

	bool firstFrame = true;
	bool colliderActive = true;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/BoltRailBasic.prefab"));
		}
	}

	public override void Start()
	{
		PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(
			start.position,
			end.position);

		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(
			4,
			start.position + (end.position - start.position).normalized * 0.5f,
			LightningAuraEffect.SmallAuraOverride);
	}

	public void FixedUpdate()
	{
		// Returning here leaves the collider enabled for one full physics step before it is
		// switched off.
		if(firstFrame)
		{
			firstFrame = false;
			return;
		}

		if(colliderActive)
		{
			colliderActive = false;
			attackCol.enabled = false;
		}
	}

	public override void CheckCollision(Collider2D col)
	{
		// Only the first collision is handled; every later contact returns here.
		if (collisionOccurred)
		{
			return;
		}

		collisionOccurred = true;

		if (addLightningBurst)
		{
			CameraController.ShakeCamera(0.3f);
			collisionLocation = col.transform.position;

			if (isEmpowered)
			{
				Attack attackBurst = Attack.CirclePrefab.ChaosInst<Attack>(transform, collisionLocation);
				attackBurst.GetComponent<CircleCollider2D>().radius = 2.5f;
				attackBurst.SetAttackInfo(category, burstSkillID, 2, false);
				// Removing before adding leaves CreateChain registered once on this attack.
				attackBurst.attackCollisionEventHandlers -= CreateChain;
				attackBurst.attackCollisionEventHandlers += CreateChain;
			}
			else
			{
				LightningBurst.CreateBurst(collisionLocation, category, burstSkillID, 1, 1.5f);
			}
		}
	}

	void CreateChain(Collider2D givenCol)
	{
		if (givenCol != null)
		{
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(collisionLocation, givenCol.transform.position);
			LightningBurst.CreateBurst(givenCol.transform.position, string.Empty, string.Empty, 1, 1f);
		}
	}
}
