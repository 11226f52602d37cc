/*
 * Rock projectile that waits motionless with all its child colliders off until a release delay
 * runs out. Then it throws directional debris, restarts its timers, restores the move speed saved
 * in Awake and turns the colliders on. Update skips base.Update entirely until release.
 * SetReleaseVars has to run before Start, because Start only begins the release stopwatch when
 * releaseDelay is above zero.
 */
using UnityEngine;
using Rewired;
using Chaos.AnimatorExtensions;

public class EarthCascade : Projectile
{
	#region Vars

	static private GameObject 			prefab;		

	private float 						releaseDelay;
	private bool 						released;
	private int 						releaseStopwatchID=-1;
    private float 						releaseMoveSpeed 	= 1f;

    static private ParticleSystemOverride _shootEffectOverride;
    static private ParticleSystemOverride ShootEffectOverride{get{if(_shootEffectOverride == null)
    {
    	_shootEffectOverride = new ParticleSystemOverride
    	{
    		startColor = new Color(1f,1f,1f,0.25f),
    		startLifetime = 0.15f
    	};
    }
    return _shootEffectOverride;}}
	#endregion

	#region Var Encapsulations
	static public GameObject Prefab{
		get {return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EarthCascade.prefab"));}
	}
	#endregion

	private Collider2D[] colliders;
	public override void Awake ()
	{
		base.Awake();

		colliders = GetComponentsInChildren<Collider2D>();
		EnableColliders(false);
		// The prefab speed is saved here, before Start sets moveSpeed to 0, so release can restore
		// it.
		releaseMoveSpeed = moveSpeed;
	}
	public override void Start ()
	{
		base.Start();
		moveSpeed = 0f;
		if(releaseDelay > 0f)
		{
			releaseStopwatchID = ChaosStopwatch.Begin(releaseDelay);
		}
	}
	public override void Update ()
	{
		if(!released)
		{
			if(ChaosStopwatch.Check(releaseStopwatchID))
			{
				released=true;
				// The debris is rotated to match moveVector, so the burst points the way the rock
				// will travel.
				PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Dark,position: transform.position,overrides: null,localEulerAngles: Globals.GetRotationVector(moveVector));
				ReleaseProjectile();
			}
			else
			{
				return;
			}
		}
		base.Update();
	}

	public override void ResetProjectile ()
	{
		base.ResetProjectile();
		PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Dark,position: transform.position);

	}
	public void SetReleaseVars(Vector2 givenVector, float givenDelay=0f)
	{
		moveVector = givenVector;
		// A delay of zero or below leaves the earlier releaseDelay unchanged.
		if(givenDelay>0f)
		{
			releaseDelay = givenDelay;
		}
	}
	private void ReleaseProjectile()
	{
		// Timers restart at release, so the waiting time is not taken from the flight time.
		InitTimers();
		moveSpeed = releaseMoveSpeed;
		EnableColliders();
		SoundManager.PlayAudioWithDistance("EarthDust",transform.position);
	}
	private void EnableColliders(bool status=true)
	{
		foreach(Collider2D col in colliders)
		{
			col.enabled = status;
		}
	}
}
