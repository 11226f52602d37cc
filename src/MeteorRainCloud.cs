/*
 * Spawns a timed shower of MeteorRain objects around its position and then removes itself.
 * FixedUpdate first drops five meteors on a five-point ring at 0.05 s intervals. It then drops
 * rainCount more on an eight-point ring plus its centre at random intervals, each configured with
 * the attack info and animation from SetSkillInfo. The ring tables are static, built by the first
 * cloud's Awake and shared by all.
 */
using System;
using UnityEngine;

public class MeteorRainCloud : MonoBehaviour
{
	private static GameObject prefab;

	private int randSeed;

	private AttackInfo atkInfo;

	private Vector2 currentPosition;

	private bool destroyQueued;

	public UnityEngine.Vector3 playerPos = UnityEngine.Vector3.zero;

	public SpriteRenderer circleSprite;

	private float colorLerpValue;

	private bool colorFlip;

	private bool useCastCircle;

	private ChaosQuickStopwatch spriteStopwatch = new ChaosQuickStopwatch(0.5f);

	private static int initLocCount = 5;

	private static int dropLocCount = 9;

	private int initDropCount = 5;

	private int dropIndex = 8;

	private string skillAnim = "Drop";

	private int rainCount = 5;

	private static Vector2[] initLocArr;

	private static Vector2[] dropLocArr;

	public bool useReducedEffects;

	private int rainStopwatchID = -1;

	private float tempColorVal;

	private MeteorRain curMeteorRain;

	private static Color emptyColor = new Color(1f, 1f, 1f, 0f);

	private static Color fullColor = new Color(1f, 1f, 1f, 0.2f);

	public static GameObject Prefab
	{
		get
		{
			return MeteorRainCloud.prefab ?? (MeteorRainCloud.prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MeteorRainCloud.prefab"));
		}
	}

	private void Awake()
	{
		if (MeteorRainCloud.initLocArr == null)
		{
			MeteorRainCloud.initLocArr = new Vector2[MeteorRainCloud.initLocCount];
			for (int i = 0; i < MeteorRainCloud.initLocCount; i++)
			{
				MeteorRainCloud.initLocArr[i] = Globals.GetCirclePositionVector(MeteorRainCloud.initLocCount, i) * 1.5f;
			}
			MeteorRainCloud.dropLocArr = new Vector2[MeteorRainCloud.dropLocCount];
			// The ring count here is dropIndex (8), so indices 0 to 7 hold the ring and index 8,
			// the last of nine, holds the centre where the main phase starts.
			for (int j = 0; j < dropIndex; j++)
			{
				MeteorRainCloud.dropLocArr[j] = Globals.GetCirclePositionVector(dropIndex, j) * 1.5f;
			}
			MeteorRainCloud.dropLocArr[dropIndex] = Vector2.zero;
		}
	}

	private void Start()
	{
		currentPosition = base.transform.position;
		// randSeed rotates the starting point on the initial ring.
		randSeed = UnityEngine.Random.Range(0, MeteorRainCloud.initLocCount);
		circleSprite.enabled = useCastCircle;
	}

	private void FixedUpdate()
	{
		HandleCircleSprite();
		if (destroyQueued || !ChaosStopwatch.Check(rainStopwatchID))
		{
			return;
		}
		if (initDropCount > 0)
		{
			initDropCount--;
			// Counting down with randSeed 2 gives indices 1, 0, 4, 3, 2, so each of the five ring
			// points gets exactly one meteor.
			CreateMeteorRain(currentPosition + MeteorRainCloud.initLocArr[(initDropCount + randSeed) % MeteorRainCloud.initLocCount]);
			rainStopwatchID = ChaosStopwatch.Begin(0.05f, false, 0f, 0, 0);
			return;
		}
		CreateMeteorRain(currentPosition + MeteorRainCloud.dropLocArr[dropIndex]);
		// Steps of 1 to 4 (the int upper bound is exclusive) wrap over nine slots: from 8, a step
		// of 3 lands on 2. Because a step is never 0 or 9, consecutive drops never reuse a slot.
		dropIndex = (dropIndex + UnityEngine.Random.Range(1, 5)) % MeteorRainCloud.dropLocCount;
		rainCount--;
		if (rainCount <= 0)
		{
			destroyQueued = true;
			UnityEngine.Object.Destroy(base.gameObject, 0.5f);
			colorFlip = false;
			spriteStopwatch.IsRunning = true;
		}
		else
		{
			// About 30% of gaps are a quick 0.0625 s; the rest fall between 0.15 and 0.25 s.
			rainStopwatchID = ChaosStopwatch.Begin((UnityEngine.Random.value >= 0.3f) ? UnityEngine.Random.Range(0.15f, 0.25f) : 0.0625f, false, 0f, 0, 0);
		}
	}

	private void CreateMeteorRain(Vector2 givenPosition)
	{
		curMeteorRain = Globals.ChaosInst<MeteorRain>(MeteorRain.Prefab, base.transform.parent, new Vector3?(givenPosition), default(Quaternion?));
		curMeteorRain.SetSkillInfo(atkInfo, skillAnim);
		curMeteorRain.useReducedEffects = useReducedEffects;
		// A zero playerPos means no tint. Otherwise red and green are set together from the
		// player's vertical offset to the cloud, while blue stays at full.
		if (playerPos != UnityEngine.Vector3.zero)
		{
			tempColorVal = Globals.LerpWithRange(-5f, 5f, playerPos.y - base.transform.position.y, 0.6f, 1.25f);
			curMeteorRain.sprite.color = new Color(tempColorVal, tempColorVal, 1f);
		}
	}

	private void HandleCircleSprite()
	{
		if (!useCastCircle)
		{
			return;
		}
		if (circleSprite != null)
		{
			// The circle fades its alpha between 0 and 0.2 over each 0.5 s cycle, reversing
			// direction and restarting the stopwatch each time a cycle completes.
			colorLerpValue = spriteStopwatch.TimePercentage;
			if (colorLerpValue >= 1f)
			{
				colorFlip = !colorFlip;
				spriteStopwatch.IsRunning = true;
			}
			circleSprite.color = (colorFlip ? Color.Lerp(MeteorRainCloud.emptyColor, MeteorRainCloud.fullColor, spriteStopwatch.TimePercentage) : Color.Lerp(MeteorRainCloud.fullColor, MeteorRainCloud.emptyColor, spriteStopwatch.TimePercentage));
		}
	}

	/// <summary>
	/// Call this before the first drop; givenCount sets how many main-phase meteors fall.
	/// </summary>
	public void SetSkillInfo(AttackInfo givenInfo, string givenAnim, int givenCount = 5)
	{
		atkInfo = givenInfo;
		skillAnim = givenAnim;
		rainCount = givenCount;
	}
}
