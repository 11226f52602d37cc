/*
 * Projectile that, on striking a non-Destructible entity, stops hitting, drifts backwards and
 * remembers the entity's hurt box. When the next reset comes it spawns a LightningStream aimed at
 * that hurt box instead of ending. The targetHit flag links OnTargetHit to ResetProjectile: the
 * first reset after a hit clears it, fires the stream and extends flight by 0.625 s. A later
 * reset, with the flag now false, falls through to the base reset. SetVars should run before that
 * first reset, because the stream copies the skill category, ID, level, ultimate flag and hit
 * count from it.
 */
using UnityEngine;
using Rewired;

public class CurrentBurst : Projectile
{
	#region Vars

	static private GameObject prefab;

	private Vector2 currentPos;
	private LightningStream currentLS;

	private Transform targetTrans;

	private bool targetHit;
	private string skillCat;
	private string skillID;
	private int skillLv;
	private bool skillUlt;
	private int hitCount;
	#endregion

	#region Var Encapsulations
	static public GameObject Prefab{
		get {return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/CurrentBurst.prefab"));}
	}

	#endregion
	
	public void SetVars(string givenCat,string givenID, int givenLv, bool givenUlt, int givenCount)
	{
		skillCat 		= givenCat;
		skillID 		= givenID;
		skillLv 		= givenLv;
		skillUlt 		= givenUlt;
		hitCount        = givenCount;
	}
	public override void Awake ()
	{
		base.Awake();
		// Removing before adding leaves exactly one subscription, even if Awake runs more than
		// once on the same instance.
		attackBox.entityCollisionEventHandlers-=OnTargetHit;
		attackBox.entityCollisionEventHandlers+=OnTargetHit;
	}
	public override void Start()
	{
		base.Start();
		currentPos = transform.position;
		PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Play(5f,currentPos,followTransform: this.transform);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5,currentPos);
		SoundManager.PlayAudioWithDistance("BallLightningEnd", currentPos);
	}
	public override void ResetProjectile ()
	{
		// Every reset detaches the hit handler, so a burst or stream phase can never register a
		// second target.
		attackBox.entityCollisionEventHandlers-=OnTargetHit;
		currentPos = transform.position;
		LightningBurst.CreateBurst(currentPos, "", "", 1, 0.5f);
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, currentPos);
		SoundManager.PlayAudioWithDistance("LightningBurst", currentPos, null, 24f, -1f, 0.9f);	
		CameraController.ShakeCamera(0.25f);
		// Only the first reset after a hit takes this branch; clearing the flag here sends the
		// next reset into the base path.
		if(targetHit)
		{
			targetHit = false;
			FireLightningStream();
			flyTime = 0.625f;
			RefreshFlightTime();
		}
		else
		{
			base.ResetProjectile();
		}
	}
	private void OnTargetHit(Entity givenEnt)
	{
		// Only the first non-null, non-Destructible entity counts; later contacts return at once.
		if(targetHit || givenEnt==null || givenEnt is Destructible)
		{
			return;
		}
		targetHit = true;
		attackBox.entityCollisionEventHandlers-=OnTargetHit;
		attackBox.gameObject.SetActive(false);
		if(givenEnt!=null)
		{targetTrans = givenEnt.hurtBoxTransform;}
		updateVelocity = false;
		// With updateVelocity cleared, the velocity is set directly. For example, moveVector (1,0)
		// and moveSpeed 16 give (-2,0), a slow recoil at one eighth of the speed.
		rigidbody2D.velocity = -moveVector * moveSpeed * 0.125f;
		RefreshFlightTime();
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(5, transform.position);
	}
	private void FireLightningStream()
	{
		// Without a stored hurt box no stream is made, but the reset still extends flight.
		if(targetTrans==null)
		{
			return;
		}
		currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab,transform.parent,transform.position);
		currentLS.targetTrans = targetTrans;
		currentLS.attack.SetAttackInfo(skillCat,skillID,skillLv,skillUlt);
		currentLS.hitCount = hitCount;
	}
}
