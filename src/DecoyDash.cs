/*
 * Summoned decoy that dashes along dashVector, then idles with a fading light until its duration
 * runs out, then destroys itself. Start registers it in GameController.allies and in the owner's
 * summon list, and DestroyDecoy removes it from both, so the two must stay paired. Two stopwatches
 * run: durationStopwatchID drives the cast bar and the Idle-to-Dead change. lifeStopwatchID runs
 * for twice as long and destroys the decoy from Update as a fallback. dashVector, summonDuration,
 * paletteIndex and parentPlayer are read in Start, so they must be set before it runs.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;
public class DecoyDash : Entity
{
	private int 				durationStopwatchID;
	public  float 				summonDuration 	= 3f;
	
	public  Vector2 			dashVector 		= Vector2.zero;
	
	private new Light 			light;
	private SpriteRenderer		sprite;
	public  float				paletteIndex;
	public 	Player				parentPlayer; 
	public 	CastBar 			durationBar;
	private int 				lifeStopwatchID;
	public override void Awake()
	{
		base.Awake();
		light = GetComponentInChildren<Light>();
		// Requires a child named "Sprite" that carries a SpriteRenderer.
		sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
		InitFSM();
	}
	public override void Start()
	{
		base.Start();
		
		GameController.allies.Add(gameObject);
		if(parentPlayer!=null)
		{
			parentPlayer.playerSummonsList.Add(gameObject);
		}
		// Reading .material gives this renderer its own material instance, so the palette index
		// does not change other decoys.
		sprite.material.SetFloat("_PaletteIndex",paletteIndex);
		
		durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab,transform.parent);
		durationBar.parentTrans = transform;
		durationBar.SetBarDimensions(0.44f,0.56f,0.45f,0.46f);
		durationStopwatchID = ChaosStopwatch.Begin(summonDuration);
		durationBar.StartCast(durationStopwatchID,false);
		// With the default 3 s duration this is 6 s. The decoy is destroyed then even if the FSM
		// has not reached Dead.
		lifeStopwatchID = ChaosStopwatch.Begin(summonDuration*2);
		TogglePreventFallCollider(true);
		fsm.ChangeState("Dash");
	}
	private void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName="Idle";
		fsm.AddState(new DecoyDash.IdleState("Idle",fsm,this));
		fsm.AddState(new DecoyDash.DashState("Dash",fsm,this));
		fsm.AddState(new DecoyDash.DeadState("Dead",fsm,this));
	}
	public override void Update()
	{
		base.Update();
		if(ChaosStopwatch.Check(lifeStopwatchID))
		{
			DestroyDecoy();		
		}
	}
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		// DashState does its dash stepping in its own FixedUpdate, which runs only through this
		// call.
		fsm.currentState.FixedUpdate();
	}
	public void DestroyDecoy()
	{
		GameController.allies.Remove(gameObject);
		if(parentPlayer!=null)
		{
			parentPlayer.playerSummonsList.Remove(gameObject);
		}
		Destroy(durationBar.gameObject);
		Destroy(gameObject);
	}

	#region States

	public class IdleState : State<DecoyDash>
	{
		private float baseLightIntensity;
		private float baseSummonDuration;
		public IdleState(string stateName, FSM parentFSM, DecoyDash parentEntity) : base(stateName,parentFSM,parentEntity){}

		public override void OnEnter()
		{
			parent.anim.PlayDirectional("Idle"+parent.facingDirection);
			parent.rigidbody2D.velocity = Vector2.zero;
			// Keeps only the part of the intensity above 1, so the light fades from its entry
			// value down to exactly 1.
			baseLightIntensity = parent.light.intensity - 1f;
			baseSummonDuration = parent.summonDuration;
		}
		public override void Update()
		{
			// For example, an entry intensity of 3 gives a base of 2; with 1.5 s of a 3 s duration
			// left, 1 + 2 × 0.5 = 2.
			parent.light.intensity = 1f + (baseLightIntensity*ChaosStopwatch.GetRemainingTime(parent.durationStopwatchID)/baseSummonDuration);
			if(ChaosStopwatch.Check(parent.durationStopwatchID))
			{
				fsm.ChangeState("Dead");	
			}
		}
	}
	public class DashState : State<DecoyDash>
	{
		private bool dashFinished;
		public DashState(string stateName, FSM parentFSM, DecoyDash parentEntity) : base(stateName,parentFSM,parentEntity){}

		public override void OnEnter()
		{
			// dashVector is an offset, so adding the current position gives the dash end point to
			// face.
			parent.FaceTarget(parent.dashVector + (Vector2)parent.transform.position);
			parent.movement.dashVector = parent.dashVector;
			parent.anim.PlayDirectional("Dash"+parent.facingDirection);
			SoundManager.PlayAudioWithDistance("Dash",parent.transform.position);
			dashFinished = false;
		}
		public override void Update()
		{
			if(dashFinished)
			{
				fsm.ChangeState("Idle");	
				return;
			}
		}
		public override void FixedUpdate()
		{
			if(dashFinished)
			{return;}
			// DashToTarget returning true marks the dash done; the change to Idle happens in
			// Update, not in the physics step.
			if(parent.movement.DashToTarget())
			{
				dashFinished = true;
			}
		}
	}
	public class DeadState : State<DecoyDash>
	{
		public DeadState(string stateName, FSM parentFSM, DecoyDash parentEntity) : base(stateName,parentFSM,parentEntity){}
		public override void OnEnter()
		{
			parent.DestroyDecoy();
		}
	}
	#endregion FSM
}
