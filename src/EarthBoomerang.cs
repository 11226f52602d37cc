/*
 * Leaf boomerang that flies out until its flight stopwatch ends, then halts and spins in place,
 * hitting in pulses, before returning to its owner. On the turn, ReturnBoomerang raises the attack
 * level and starts an interval stopwatch: 5 intervals of 0.125 s, or 16 for the ultimate.
 * FixedUpdate switches the attack collider on and off through those intervals while steering
 * moveVector toward parentTrans. When the intervals finish, spinDone restores level 1 and speed
 * 30. Update then resets the boomerang once it is within returningSnapDistance of the owner. The
 * ultimate spins the other way, grows its attack box threefold, surrounds itself with
 * SpinningFlower rings and resets as soon as the spin ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Chaos.AnimatorExtensions;

public class EarthBoomerang : Projectile
{
	#region Vars

	static private GameObject 			prefab;	

	public  static GameObject			effectPrefab;
	[HideInInspector]
	public 	Transform 					parentTrans;

	private static Vector3				oriScaleVec = Vector3.one;
	private static Vector3				ultScaleVec = new Vector3(3f,3f,1f);

	/// <summary>
	/// Length of each spin interval, used both as the first delay and as the repeat delay.
	/// </summary>
	private static float 				hitDelay 	= 0.125f;
	private int 						hitStopwatchID;
	private bool 						spinDone;

	private int 						expandStopwatchID;
	private float 						expandLerpValue;
	private bool 						expandCompleted;
	private LeafEmitter 				currentEmitter;

	public 	bool 						isUltimate;
	private List<SpinningFlower>		fxList;

	private Vector2 					ultPos;
	private Vector2 					ultVec;

	private bool						firstRing;

	private ChaosQuickStopwatch			audioStopwatch = new ChaosQuickStopwatch(0.125f);
	#endregion

	#region Var Encapsulations
	static public GameObject Prefab{
		get {return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthBoomerang.prefab"));}
	}
	static public GameObject EffectPrefab{
		get {return effectPrefab ?? (effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/SpinningFlower.prefab"));}
	}
	#endregion

	public override void Start ()
	{
		if(isUltimate)
		{
			// The ultimate's spin is set before base.Start runs.
			rotationsPerSecond = -2f;
		}
		base.Start();
		PlayEffects(transform.position);
	}
	public override void Update ()
	{
		// A true result from CheckMaxLifeTime skips the rest of this frame's work.
		if(CheckMaxLifeTime())
		{return;}

		if(ChaosStopwatch.Check(flyStopwatchID))
		{
			// With the owner gone there is no return target, so the boomerang ends where it is.
			if(parentObject == null || parentTrans==null)
			{
				ResetProjectile();
			}
			else if(!boomerangReturning)
			{
				ReturnBoomerang();
				PlayEffects(transform.position);
			}
			else if(spinDone && Vector2.Distance(transform.position, parentTrans.position) < returningSnapDistance)
			{
				ResetProjectile();
			}
		}
		// The cut sound plays only when the 0.125 s quick stopwatch is not running, and then
		// restarts it, which limits how often the sound repeats.
		if(!audioStopwatch.IsRunning)
		{
			audioStopwatch.IsRunning=true;
			SoundManager.PlayWithDistAndSPR("GrassCut",transform.position,1.1f);
		}
	}
	private void ReturnBoomerang()
	{
		moveSpeed = 0f;
		boomerangReturning = true;
		
		hitStopwatchID = ChaosStopwatch.Begin(hitDelay,true,hitDelay,(isUltimate ? 16 : 5));
		attackBox.ChangeAttackInfoLevel((isUltimate ? 3 : 2));

		// Switching the collider off and on lets targets it already overlaps make fresh contact
		// under the raised attack level.
		attackBox.collider.enabled = false;
		attackBox.collider.enabled = true;
		UpdateCalculatedDamage();
		SoundManager.PlayWithDistAndSPR("VineWaveEnd",transform.position);
		if(isUltimate)
		{
			ultPos = transform.position;
			expandStopwatchID = ChaosStopwatch.Begin(0.25f);
			fxList = new List<SpinningFlower>();
			// Eight flowers on a circle of radius 2.25, rotated to the flight direction; each one
			// also drops leaves.
			for(int i=0; i<8;i++)
			{
				CreateFlowerEffect(ultPos+(Globals.GetRotatedCircleVector(8,i,moveVector)*2.25f),0.75f,0.875f,2);
			}
		}
	}
	public override void FixedUpdate ()
	{
		base.FixedUpdate();
		if(boomerangReturning)
		{
			if(isUltimate && !expandCompleted)
			{
				// The box grows from (1,1,1) to (3,3,1) over 0.25 s; at 0.125 s the percentage is
				// 0.5 and the scale is (2,2,1).
				expandLerpValue = ChaosStopwatch.GetTimePercentage(expandStopwatchID);
				attackBox.transform.localScale = Vector3.Lerp(oriScaleVec,ultScaleVec,expandLerpValue);
				expandCompleted = expandLerpValue >= 1f;
			}
			if(parentTrans!=null)
			{
				// Homing toward the owner each physics step; knockback is also pushed toward the
				// owner.
				moveVector = (parentTrans.position - transform.position).normalized;
				attackBox.knockbackOverwriteVector = moveVector;
			}
			if(!spinDone)
			{
				switch(ChaosStopwatch.CheckInterval(hitStopwatchID))
				{
					// Each interval turns the collider on while it runs and off when it becomes
					// ready, so hits can land again in every interval.
					case StopwatchState.Running:
					attackBox.collider.enabled = true;
					break;
					case StopwatchState.Ready:
					attackBox.collider.enabled = false;
					if(isUltimate)
					{
						// firstRing limits the outer ring to one spawn. Each of the 8 steps places
						// two flowers at radius 4, one from an 8-way index and one from the odd
						// 16-way index i*2+1, for 16 in all.
						if(!firstRing)
						{
							firstRing=true;
							for(int i=0; i<8;i++)
							{
								ultVec = Globals.GetRotatedCircleVector(8,i,moveVector);
								CreateFlowerEffect(ultPos+ultVec*4f,0.625f,0.75f,1);
								CreateFlowerEffect(ultPos+(Globals.GetRotatedCircleVector(16,i*2+1,moveVector)*4f),0.625f,0.75f,1);
							}
						}
					}
					else
					{
						PlayEffects(transform.position);						
					}
					break;
					case StopwatchState.Done:
					spinDone = true;
					// The return leg uses a fixed speed of 30 and attack level 1, whatever the
					// outbound speed was.
					moveSpeed =30f;
					attackBox.ChangeAttackInfoLevel(1);
					attackBox.collider.enabled = true;
					UpdateCalculatedDamage();
					if(isUltimate)
					{
						ResetProjectile();
					}
					break;

				}
			}
		}
	}

	public override void ResetProjectile ()
	{
		base.ResetProjectile();
		PlayEffects(transform.position);
		DustEmitter dustEmitter = PoolManager.GetPoolItem<DustEmitter>();
		dustEmitter.EmitCircle(30, 0.05f, emitPosition: transform.position);

		SoundManager.PlayWithDistAndSPR("VineWaveEnd",transform.position);
		// fxList is only created on the ultimate path. The loop runs backwards, skips destroyed
		// flowers, ends each spin with a leaf burst, then clears the list.
		if(fxList!=null)
		{
			SpinningFlower fx;
			for(int i= fxList.Count-1; i>=0; i--)
			{
				if(fxList[i]==null)
				{continue;}
				fx = fxList[i];
				fx.EndSpin();
				PlayEffects(fx.transform.position);
			}
			fxList.Clear();
		}
	}

	private void PlayEffects(Vector2 givenPosition)
	{
		// The emitter is fetched from the pool once and reused for every later burst.
		if(currentEmitter==null)
		{
			currentEmitter = PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter");
		}
		currentEmitter.EmitSingle(3,givenPosition,ParticleEffectOverrides.RadiusOne,null,0f,null,LeafEmitter.LeafColor.Green);
		currentEmitter.EmitSingle(4,givenPosition,ParticleEffectOverrides.RadiusOne,null,0f,null,LeafEmitter.LeafColor.Magenta);
	}
	private void CreateFlowerEffect(Vector2 givenPosition, float givenScale, float givenSpeed, int spriteIndex=0)
	{
		// Flowers are parented under the wall collider's transform and added to fxList, so
		// ResetProjectile can end them.
		SpinningFlower fx = Globals.ChaosInst<SpinningFlower>(EffectPrefab, wallCollider.transform, givenPosition);
		fx.transform.localScale = Vector3.one * givenScale;
		fx.anim.speed = givenSpeed;
		fx.spriteIndex=spriteIndex;
		fxList.Add(fx);
		PlayEffects(givenPosition);
	}
}
