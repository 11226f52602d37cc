/*
 * Drives a fire projectile that can drag the entities it hits and ends by creating a flame burst.
 * With grabTargets set, OnTargetHit collects eligible entities. Each physics step then sets their
 * velocity to targetVector times moveSpeed and drops any that vanish or are farther than 3 units
 * away. ResetProjectile unsubscribes the grab handler, spawns the burst from the values given to
 * SetBurstInfo, detaches the fire particles to fade out, and resets the base projectile.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlazingComboProjectile : Projectile 
{
    private static GameObject   prefab;
    public static GameObject Prefab 
    {
        get { 
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BlazingComboProjectile.prefab");

            return prefab; }
    }

	public ParticleSystem firePartSys;
	public Vector2 targetVector;

    private string          burstCategory = string.Empty;
    private string          burstID = string.Empty;
    private int             burstLevel;

    public bool             grabTargets;
    private Vector2         dragVector;

    private float           dragMaxDist = 3f;
    private List<Entity>    hitList = new List<Entity>();
    private Entity          tempEnt;

    public bool isFinal;



    public override void Start()
    {
        base.Start();

        if (isFinal)
            anim.Play("IdleFinal");

        if (grabTargets)
        {
            // Removing before adding prevents a double subscription if Start runs again.
            attackBox.entityCollisionEventHandlers -= OnTargetHit;
            attackBox.entityCollisionEventHandlers += OnTargetHit;
        }

        SoundManager.PlayAudioWithDistance("FireballCast", transform.position, null, 24, -1, UnityEngine.Random.Range(0.9f, 1));
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!grabTargets)
            return;

        dragVector = targetVector * moveSpeed;

        // Iterates backward so RemoveAt does not skip the next element.
        for (int i = hitList.Count - 1; i >= 0; i--)
        {
            tempEnt = hitList[i];

            if (tempEnt == null || tempEnt.rigidbody2D == null || tempEnt.hurtBoxTransform == null ||
                Vector2.Distance(tempEnt.hurtBoxTransform.position, transform.position) > dragMaxDist)
            {
                hitList.RemoveAt(i);
            }
            else
                tempEnt.rigidbody2D.velocity = dragVector;
        }
	}

	public override void ResetProjectile()
	{
        attackBox.entityCollisionEventHandlers -= OnTargetHit;

        // Call SetBurstInfo before reset so the burst carries the intended skill values. A final
        // projectile passes 2 instead of 1.25, and the burst's knockback is aimed along
        // moveVector.
        FlameBurst.CreateBurst(transform.position,
            burstCategory, burstID, burstLevel, 
            isFinal ? 2 : 1.25f).attack.knockbackOverwriteVector = moveVector;

		// The particle system is detached and stopped so it outlives the projectile, then
		// destroyed after 1 s.
		if (firePartSys != null)
		{
			firePartSys.transform.SetParent (transform.parent);
			firePartSys.Stop ();
			Destroy (firePartSys.gameObject, 1f);
		}

        SoundManager.PlayWithDistAndSPR("BlazingBlitzEnd", transform.position);

		base.ResetProjectile ();
	}

    public void SetBurstInfo(string givenCategory, string givenID, int givenLevel)
    {
        burstCategory = givenCategory;
        burstID = givenID;
        burstLevel = givenLevel;
    }

    private void OnTargetHit(Entity givenEntity)
    {
        // An entity is added only once, and only if it is non-null, not Destructible, has a
        // dynamic rigidbody, and has health that does not set ignoreGrab.
        if (givenEntity == null || givenEntity is Destructible || hitList.Contains(givenEntity) ||
            givenEntity.rigidbody2D == null || givenEntity.rigidbody2D.bodyType != RigidbodyType2D.Dynamic ||
            givenEntity.health == null || givenEntity.health.ignoreGrab)
            return;

        hitList.Add(givenEntity);
    }
}
