/*
 * An earth axe that stays on parentTrans until InitThrow launches it once along movement's
 * moveVector. During flight, FixedUpdate checks every 0.125 seconds, using throwStopwatch, whether
 * a circle of radius 1 touches the upper-wall layer. If it does, it stops the life stopwatch that
 * StartTimer began. EndAttack scatters rock debris. A thrown, empowered axe also spawns a level 4
 * earth burst with projectile negation before the base teardown.
 */
using UnityEngine;

public class EarthAxeBasic : MeleeAttackObject
{
	private static GameObject prefab;

	ChaosQuickStopwatch throwStopwatch = new ChaosQuickStopwatch(0.125f);
	Movement movement;
	public Transform parentTrans;
	public bool isEmpowered = false;
	bool throwStarted = false;
	Vector2 tempPosition;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/EarthAxeBasic.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		movement = GetComponent<Movement>();
	}

	public void InitThrow(Vector2 givenVector, bool isClockwise)
	{
		if(throwStarted)
		{
			return;
		}

		throwStarted = true;

		anim.Play("Spin");
		if(isClockwise)
		{
			transform.localScale = Globals.ScaleVecFlipX;
		}
		// Thrown attacks use level 3 when empowered and level 2 otherwise.
		attack.ChangeAttackInfoLevel(isEmpowered ? 3 : 2);

		negateScript.enabled = true;
		negateScript.skillCategory = attack.atkInfo.skillCategory;

		StartTimer();
		throwStopwatch.IsRunning = true;
		movement.moveVector = givenVector;
	}

	private void FixedUpdate()
	{
		if (throwStarted)
		{
			movement.MoveToMoveVector(0f, false);

			if(!throwStopwatch.IsRunning)
			{
				throwStopwatch.IsRunning = true;

				if(!Globals.IsCircleClear(transform.position, 1f, ChaosCollisions.layerUpperWall))
				{
					ChaosStopwatch.Stop(lifeStopwatchID);
				}
			}
		}
		else if(parentTrans != null)
		{
			transform.position = parentTrans.position;
		}
	}

	public override void EndAttack()
	{
		tempPosition = transform.position;
		RockDebrisEmitter rd = PoolManager.GetPoolItem<RockDebrisEmitter>();

		for(int i = 0; i < 3; ++i)
		{
			// Three emits of 2, 4 and 6 pieces, one unit apart along the local up axis if thrown
			// or down if not. The first, with i = 0, sits at the axe's own position.
			rd.EmitSingle(RockDebrisType.Dark, i * 2 + 2, transform.TransformPoint((throwStarted ? Vector2.up : Vector2.down) * i), RockDebrisEmitter.SmallCircleExplosionOverride);
		}

		if(throwStarted && isEmpowered)
		{
			EarthBurst eBurst = EarthBurst.CreateBurst(tempPosition, attack.ChangeAttackInfoLevel(4), 2.5f);
			eBurst.attack.gameObject.AddComponent<NegateProjectiles>().skillCategory = attack.atkInfo.skillCategory;
			SoundManager.PlayWithDistAndSPR("EarthExplosion", tempPosition, 0.9f);
		}

		SoundManager.PlayAudioWithDistance("DragonStomp", tempPosition, null, 24f, 0.15f, Random.Range(0.8f, 1f));

		base.EndAttack();
	}

	/// <summary>
	/// Marks the attack as lifetime-limited and stores the new stopwatch ID. InitThrow calls this
	/// with the 0.3 second default.
	/// </summary>
	public void StartTimer(float givenTime = 0.3f)
	{
		useLifeTime = true;
		lifeStopwatchID = ChaosStopwatch.Begin(givenTime);
	}

	public void FormFinish()
	{
		tempPosition = transform.TransformPoint(Vector2.down);
		SoundManager.PlayWithDistAndSPR("RockForm", tempPosition);
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 4, tempPosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
	}
}
