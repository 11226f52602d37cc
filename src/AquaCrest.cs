/*
 * A projectile that leaves water drops along its path. It emits one drop in Start, three more each
 * time Update finds the drop timer not running, and a hit splash plus three drops when
 * ResetProjectile runs. Awake creates the timer with dropTime (0.15) and starts it, and Update
 * restarts it each time it reads not running, so that timer sets the spacing of the drops.
 */
using UnityEngine;

public class AquaCrest : Projectile
{
	private static GameObject prefab;
	private ChaosQuickStopwatch dropTimer;
	private WaterDropEmitter currentWD;
	private Vector2 currentPosition;
	private float dropTime = 0.15f;

	public static GameObject Prefab
	{
		get
		{
			// Loads the prefab from the bundle on first access and keeps it in the static field
			// for every later call.
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/AquaCrest.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		dropTimer = new ChaosQuickStopwatch(dropTime);
		dropTimer.IsRunning = true;
	}

	public override void Start()
	{
		base.Start();
		PoolManager.GetPoolItem<WaterDropEmitter>().Emit(1, transform.position);
	}

	public override void ResetProjectile()
	{
		PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, transform.position, null, -moveVector.GetRotationVector());
		currentPosition = transform.position;
		currentWD = PoolManager.GetPoolItem<WaterDropEmitter>();
		// The centre drop is moved along moveVector by a random factor from -0.25 to 0.25. The
		// side drops sit one perpendicular offset to either side.
		currentWD.Emit(1, currentPosition + (moveVector * Random.Range(-0.25f, 0.25f)));
		currentWD.Emit(1, currentPosition + (moveVector.GetPerpendicular(true)));
		currentWD.Emit(1, currentPosition - (moveVector.GetPerpendicular(true)));
		base.ResetProjectile();
	}

	public override void Update()
	{
		base.Update();

		if (!dropTimer.IsRunning)
		{
			dropTimer.IsRunning = true;
			currentPosition = transform.position;
			currentWD = PoolManager.GetPoolItem<WaterDropEmitter>();
			currentWD.Emit(1, currentPosition);
			currentWD.Emit(1, currentPosition + (moveVector.GetPerpendicular(true)));
			currentWD.Emit(1, currentPosition - (moveVector.GetPerpendicular(true)));
		}
	}
}
