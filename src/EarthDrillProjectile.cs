/*
 * Drill projectile that speeds up from rest to its prefab speed over speedTime on a quadratic
 * curve. Any contact, from the attack box or a wall, restarts that speed-up and begins a drill:
 * atkCount intervals of atkInterval that pulse attackCollider. During the drill, flight time is
 * set to 1.5 times the total drill time. ResetProjectile refuses to run mid-drill unless
 * forcedReturn is set; the drill's Done case calls it to finish. An empowered drill ends in a
 * level-2 EarthBurst, otherwise in directional rock debris.
 */
using UnityEngine;
using Rewired;
using Chaos.AnimatorExtensions;

public class EarthDrillProjectile : Projectile
{
	#region Vars

	static private GameObject 			prefab;	

	public  bool 						isEmpowered;

	private float 						originalSpeed;
	public  float 						speedTime					= 0.25f;
	private ChaosQuickStopwatch 		speedStopwatch 				= new ChaosQuickStopwatch(1f);
	private bool 						speedCompleted;
	private float 						lerpValue;

	public  int 						atkCount 					= 5;
	public  float 						atkInterval 				= 0.125f;
	private int 						atkStopwatchID;
	private bool 						atkStarted;
	private bool 						atkCompleted;

	private bool						targetHit;

	public  Collider2D 					attackCollider;
	public  ParticleSystem				partSys;
	#endregion

	#region Var Encapsulations
	static public GameObject Prefab{
		get {return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthDrillProjectile.prefab"));}
	}
	#endregion
	public override void Awake()
	{
		base.Awake();
		speedStopwatch.SetDelay(speedTime);
		attackBox.attackCollisionEventHandlers-=OnTargetHit;
		attackBox.attackCollisionEventHandlers+=OnTargetHit;
	}
	public override void Start ()
	{
		originalSpeed = moveSpeed;
		moveSpeed =0;
		base.Start();
		SoundManager.PlayWithDistAndSPR("EarthDust",transform.position);
		SoundManager.PlayAudioWithDistance("DrillShort",transform.position);
	}
	public override void FixedUpdate ()
	{
		if(!speedCompleted)
		{
			lerpValue = speedStopwatch.TimePercentage;
			// The squared percentage makes the start slow: at 0.125 s of 0.25 s the speed is 0.25
			// of the original.
			moveSpeed = Mathf.Lerp(0f,originalSpeed,lerpValue*lerpValue);
			if(lerpValue >= 1f)
			{
				speedCompleted = true;
			}
		}
		if(targetHit)
		{
			if(!atkStarted)
			{
				atkStarted = true;
				atkCompleted = false;
				atkStopwatchID = ChaosStopwatch.Begin(atkInterval,true,atkInterval,atkCount);
				// With the defaults this is 0.125 × 5 × 1.5 = 0.9375 s, which leaves room for all
				// the intervals.
				flyTime = atkInterval * atkCount * 1.5f;
				RefreshFlightTime(true);
			}
			if(!atkCompleted)
			{
				switch(ChaosStopwatch.CheckInterval(atkStopwatchID))
				{

					case StopwatchState.Running:
					attackCollider.enabled = true;
					break;
					case StopwatchState.Ready:
					attackCollider.enabled= false;
					// HandleWallCollision turns the wall collider off, so each ready step turns it
					// back on for the next contact.
					wallCollider.enabled = true;
					break;
					case StopwatchState.Done:
					atkCompleted = true;
					ResetProjectile();
					break;
				}
			}
		}

		base.FixedUpdate();
	}
	public override bool OnReflect(Vector2 reflectedMoveVector, float damageModifer)
	{
		// A reflected drill is turned to face its new direction of travel.
		pointTowardMoveVector = true;
		return base.OnReflect(reflectedMoveVector,damageModifer);
	}
	public override void HandleWallCollision (Collider2D other)
	{
		OnTargetHit(other);
		wallCollider.enabled = false;
		base.HandleWallCollision(other);
		SoundManager.PlayWithDistAndSPR("ImpactEarth",transform.position);

	}
	public override void ResetProjectile ()
	{
		// Outside a forced return, a drill in progress keeps running; its own Done case calls
		// reset again.
		if(!forcedReturn && targetHit && !atkCompleted)
		{return;}
		attackBox.attackCollisionEventHandlers-=OnTargetHit;
		Vector2 p =transform.position;
		if(isEmpowered)
		{
			EarthBurst burst = EarthBurst.CreateBurst(p,attackBox.ChangeAttackInfoLevel(2),1.5f);
			burst.attack.knockbackOverwriteVector = moveVector;
			SoundManager.PlayWithDistAndSPR("EarthExplosionShort",p);
		}
		else
		{
			PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default,2,transform.position,localEulerAngles: Globals.GetRotationVector(moveVector));
			SoundManager.PlayWithDistAndSPR("EarthDust",p);
		}
		partSys.Stop();
		// The particle system is detached and destroyed 0.35 s later, so its particles can finish
		// apart from the projectile.
		partSys.transform.SetParent(null);
		Destroy(partSys.gameObject,0.35f);
		base.ResetProjectile();
	}
	private void OnTargetHit (Collider2D col)
	{
		// Each contact restarts the speed-up from 0, so the drill stalls against its target while
		// it hits.
		speedStopwatch.Refresh();
		speedCompleted = false;
		targetHit = true;
	}
}
