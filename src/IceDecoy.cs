/*
 * Runs an ice decoy entity through Form, Idle, Dead and Fall states. It forms with a white flash
 * that fades over the second half of the Form animation, then idles. Start begins its lifetime
 * stopwatch and adds it to parentGroup. When the stopwatch ends, a decoy owned by a Player bursts
 * and plays the second half of Dead, while any other decoy fades. Dead plays ice effects and
 * removes the decoy from parentGroup.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class IceDecoy : Entity
{
	public class FormState : State<IceDecoy>
	{
		public FormState(string stateName, FSM parentFSM, IceDecoy parentEntity)
			: base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.anim.Play("Form", -1, 0f);
			// The flash colour is set to white here, and Update then drives _FlashAmount toward
			// zero.
			parent.spriteMat.SetColor("_FlashColor", Color.white);
		}

		public override void Update()
		{
			if (parent.anim.AnimPlayed())
			{
				fsm.ChangeState(fsm.defaultStateName);
			}
			else if (parent.anim.AnimPlayed(0.5f))
			{
				// The time is remapped so the flash goes from 1 to 0 across the second half of the
				// animation. For example, at a normalised time of 0.75, t = 0.5 and the flash
				// amount is 0.5.
				parent.spriteMat.SetFloat("_FlashAmount", Mathf.Lerp(1f, 0f, parent.anim.GetAnimTime() * 2f - 1f));
			}
		}
	}

	public class IdleState : State<IceDecoy>
	{
		public IdleState(string stateName, FSM parentFSM, IceDecoy parentEntity)
			: base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.anim.Play("Idle");
		}
	}

	public class DeadState : State<IceDecoy>
	{
		public DeadState(string stateName, FSM parentFSM, IceDecoy parentEntity)
			: base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			// If the last attacker was closer than 3.5 units, the decoy's attack object is moved
			// to the attacker's position.
			if (parent.health.lastAttack != null && Vector2.Distance(parent.transform.position, parent.health.lastAttack.attackerPosition) < 3.5f)
			{
				parent.attack.transform.position = parent.health.lastAttack.attackerPosition;
			}
			SoundManager.PlayAudioWithDistance("IceBlast", parent.transform.position, null, 24f);
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, parent.hurtBoxTransform.position);
			parent.anim.Play("Dead");
			if (parent.parentGroup != null)
			{
				// This undoes the Add done in Start, so the list holds only live decoys.
				parent.parentGroup.Remove(parent.gameObject);
			}
		}
	}

	private static GameObject prefab;

	public float duration;

	private int durationStopwatchID;

	[HideInInspector]
	public Transform shadowTrans;

	[HideInInspector]
	public Material spriteMat;

	[HideInInspector]
	public Entity parentEnt;

	[HideInInspector]
	public System.Collections.Generic.List<GameObject> parentGroup;

	private bool fadeQueued;

	[HideInInspector]
	public Light light;

	public new static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IceDecoy.prefab"));

	public override void Awake()
	{
		// spriteRenderer must be found before InitFSM, because InitFSM reads
		// spriteRenderer.material.
		spriteRenderer = base.transform.Find("Sprite").GetComponent<SpriteRenderer>();
		shadowTrans = base.transform.Find("Shadow");
		light = base.transform.Find("Light").GetComponent<Light>();
		base.Awake();
		InitFSM();
	}

	private void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new FormState("Form", fsm, this));
		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new DeadState("Dead", fsm, this));
		fsm.AddState(new Entity.FallState("Fall", fsm, this));
		spriteMat = spriteRenderer.material;
		// The decoy starts in Form rather than the default state, and FormState moves it to Idle
		// when its animation ends.
		fsm.ChangeState("Form");
	}

	public override void Start()
	{
		base.Start();
		// duration is read here, so it must be set before the first frame.
		durationStopwatchID = ChaosStopwatch.Begin(duration);
		parentGroup?.Add(base.gameObject);
		SoundManager.PlayAudioWithDistance("IceFormQuick", base.transform.position, null, 24f);
	}

	public override void Update()
	{
		base.Update();
		// fadeQueued makes the expiry effects run only once.
		if (!fadeQueued && ChaosStopwatch.Check(durationStopwatchID))
		{
			fadeQueued = true;
			if (parentEnt is Player)
			{
				// The burst uses the attack's position and atkInfo. Dead then starts at its
				// halfway point.
				IceBurst.CreateBurst(attack.transform.position, attack.atkInfo, 0.75f);
				anim.Play("Dead", -1, 0.5f);
			}
			else
			{
				anim.Play("Fade");
			}
			SoundManager.PlayWithDistAndSPR("IceBreak", base.transform.position);
			ParticleEffect poolItem = PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect");
			poolItem.Emit(4, hurtBoxTransform.position - Vector3.up, ParticleEffectOverrides.StartSpeed1p5);
			poolItem.Emit(2, hurtBoxTransform.position, ParticleEffectOverrides.StartSpeed1);
		}
	}
}
