/*
 * Raises a rock cube's Sprite child from the object's starting height to a random height over a
 * random rise time, and spawns debris and a floor crack in Start. A spin animation starts a third
 * of the way up. If autoDrop is set, the cube waits out a delay after the rise, lowers the sprite
 * over dropTime, then calls Burst, which emits debris, plays a sound and destroys the object.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class EarthBossCube : MonoBehaviour
{
	//STATIC
	private static GameObject _prefab;
	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/Effects/EarthBossCube.prefab");
			}
			return _prefab;
		}
	}
	//PUBLIC
	public Animator anim;
	[HideInInspector]
	public float riseTimeMin = 0.15f;
	[HideInInspector]
	public float riseTimeMax = 0.42f;
	[HideInInspector]
	public float endHeightMin = 1.5f;
	[HideInInspector]
	public float endHeightMax = 2.25f;
	[HideInInspector]
	public float dropDelay = 0.1f;
	[HideInInspector]
	public float dropTime = 0.1f;
	[HideInInspector]
	public bool autoDrop;
	[HideInInspector]
	public bool delayStarted;
	[HideInInspector]
	public bool dropStarted;
	public bool useSmallCrack;

	//PRIVATE
	private Transform spriteTrans;
	/// <summary>
	/// Holds the sprite's world position; only y is rewritten later, so x stays fixed.
	/// </summary>
	private Vector2 spritePosition = Vector2.zero;
	private float startHeight;
	private float endHeight;
	private float riseTime;
	private bool spinning;
	private ChaosQuickStopwatch riseTimer;
	private ChaosQuickStopwatch dropTimer;
	//METHODS
	void Awake()
	{
		anim = GetComponent<Animator>();
		spriteTrans = transform.Find("Sprite");
		spritePosition = spriteTrans.position;
		startHeight = transform.position.y;
		spinning = false;
	}
	// Use this for initialization
	void Start()
	{
		endHeight = startHeight + Random.Range(endHeightMin, endHeightMax);
		riseTime = Random.Range(riseTimeMin, riseTimeMax);
		riseTimer = new ChaosQuickStopwatch(riseTime);
		// The delay includes the rise time, e.g. a riseTime of 0.3 plus the default 0.1 gives a
		// 0.4 delay.
		dropDelay = riseTime + dropDelay;
		dropTimer = new ChaosQuickStopwatch(dropDelay);
		RiseUp();
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, spritePosition);
		PoolManager.GetPoolItem<FloorCrackEffect>().Crack(spriteTrans.transform.position, 0f, 0.75f, 0.5f, useSmallCrack ? FloorCrackEffectType.Small: FloorCrackEffectType.Default);
	}

	// Update is called once per frame
	void Update()
	{
		if (autoDrop && delayStarted)
		{
			if (!dropStarted)
			{
				// While the delay runs nothing moves; the same stopwatch is then reused with
				// dropTime for the fall.
				if (dropTimer.IsRunning)
				{
					return;
				}
				dropTimer.SetDelay(dropTime);
				dropTimer.IsRunning = true;
				dropStarted = true;
			}
			else if (dropTimer.IsRunning)
			{
				if (spriteTrans != null)
				{
					// Moves from the risen height back to the start height.
					spritePosition.y = Mathf.Lerp(endHeight, startHeight, dropTimer.TimePercentage);
					spriteTrans.position = spritePosition;
				}
			}
			else
			{
				Burst();
			}
		}
		else
		{
			if (!riseTimer.IsRunning)
			{
				// Starts the delay once; delayStarted routes later frames into the drop branch.
				if (autoDrop && !delayStarted)
				{
					dropTimer.IsRunning = true;
					delayStarted = true;
				}

				return;
			}

			// The spinning flag keeps the animation from restarting each frame.
			if (!spinning && riseTimer.TimePercentage >= 0.33f)
			{
				anim.Play("Spin", -1, 0f);
				anim.speed = Random.Range(0.5f, 1.5f);
				spinning = true;
			}
			if (spriteTrans != null)
			{
				spritePosition.y = Mathf.Lerp(startHeight, endHeight, riseTimer.TimePercentage);
				spriteTrans.position = spritePosition;
			}
		}
	}
	void RiseUp()
	{
		riseTimer.IsRunning = true;
	}
	public void Burst()
	{
		PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(5, spritePosition, RockDebrisEmitter.SmallCircleFastExplosionOverride);
		SoundManager.PlayAudioWithDistance("RockExplode", spritePosition);
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}
}
