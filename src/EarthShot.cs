/*
 * Projectile that rises from its spawn point toward spawnOffset and stays inert until delayTime
 * runs out. Then it fires along targetVector with its attack and wall colliders on. Update and
 * FixedUpdate defer to the base only after the delay, so no normal flight happens while it rises.
 */
using System;
using UnityEngine;
using Rewired;
using Chaos.AnimatorExtensions;

public class EarthShot : Projectile
{
	#region Vars

	static private GameObject 			prefab;		

	public  float 						riseTime	= 0.2f;
	private int 						riseStopwatchID;
	public  float 						delayTime 	= 0.3f;
	private int 						delayStopwatchID;

	private Vector2						spawnPosition;
	public  Vector2 					spawnOffset;
	public  Vector2 					targetVector;

	private bool						riseCompleted;
	private bool						delayCompleted;

	#endregion

	#region Var Encapsulations
	static public GameObject Prefab{
		get {return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthShot.prefab"));}
	}
	#endregion

	public override void Start ()
	{
		base.Start();
		spawnPosition = transform.position;
		// spawnOffset arrives as a relative offset and becomes an absolute target position here.
		spawnOffset+=spawnPosition;
		riseStopwatchID = ChaosStopwatch.Begin(riseTime);
		delayStopwatchID = ChaosStopwatch.Begin(delayTime);
	}
	public override void Update ()
	{
		if(delayCompleted)
		{	
			base.Update();
		}
	}
	public override void FixedUpdate ()
	{
		if(!delayCompleted)
		{
			delayCompleted = ChaosStopwatch.Check(delayStopwatchID);
			// With the defaults, a 0.2 s rise and a 0.3 s delay, the rise ends before release.
			transform.position = Vector2.Lerp(spawnPosition,spawnOffset,ChaosStopwatch.GetTimePercentage(riseStopwatchID));
			if(delayCompleted)
			{
				ReleaseProjectile();
			}
		}
		else
		{
			base.FixedUpdate();
		}
	}
	public override void ResetProjectile ()
	{
		// spawnPosition is reused to hold the impact point for the debris and sound.
		spawnPosition = transform.position;
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2,spawnPosition,RockDebrisEmitter.SmallCircleFastExplosionOverride);
		SoundManager.PlayAudioWithDistance("EarthDust",spawnPosition,null,24f,-1f,UnityEngine.Random.Range(1.1f,1.2f));
		base.ResetProjectile();
	}

	private void ReleaseProjectile()
	{
		// The knockback direction is fixed to the firing direction.
		moveVector = targetVector;
		attackBox.GetComponent<Collider2D>().enabled = true;
		attackBox.knockbackOverwriteVector = moveVector;
		wallCollider.enabled = true;
	}
}
