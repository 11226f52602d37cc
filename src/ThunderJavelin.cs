/*
 * Drives a thrown lightning javelin through an optional start delay, a flight, a landing burst and
 * an optional second burst. InitJavelin sets the skill data and arc, and when delayTime is above
 * zero it pauses the flight stopwatch until Update sees the delay stopwatch finish. OnLanding
 * calls LightningBurst.CreateBurst and then either ends the javelin or starts burstStopwatch.
 * FixedUpdate fires the second burst, one level higher, once that stopwatch stops. Once
 * lifeStopwatch stops, the next FixedUpdate queues destruction a single time, and after that both
 * update methods do nothing.
 */
using UnityEngine;

public class ThunderJavelin : ThrownItem 
{
	// Prefab reference
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThunderJavelin.prefab"));
		}
	}
	
	private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(5f);
	
	public bool useSecondaryBurst = true;
	
	public static float burstDelay = 0.5f;
	/// <summary>
	/// burstDelay is read when each instance is built, so changing it later only affects javelins
	/// created afterwards.
	/// </summary>
	private ChaosQuickStopwatch burstStopwatch = new ChaosQuickStopwatch(burstDelay);
	
	private string skillCat = string.Empty;
	private string skillID = string.Empty;
	private int skillLev = 1;
	public float landRadius = 2f;
	public float burstRadius = 2.5f;
	
	public GameObject lightningEmitter;
	public GameObject lightningAuraEmitter;
	
	public bool playAudio = true;
	
	private bool isUltimate = false;
	
	private float initialHeight;
	private float finalHeight;
	
	private Vector2 currentPosition;
	private Vector2 calcRoteVector;
	
	public float delayTime = 0f;
	private bool delayStarted = false;
	
	private int delayStopwatchID = -1;
	
	private bool destroyQueued = false;
	
	public override void Start() 
	{
		base.Start();
		lifeStopwatch.IsRunning = true;
		
		if (playAudio)
			SoundManager.PlayWithDistAndSPR("TeleStrike", transform.position, 1.2f);
	}
	
	public override void FixedUpdate() 
	{
		if (destroyQueued)
			return;
		
		if (!lifeStopwatch.IsRunning)
		{
			destroyQueued = true;
			
			if (gameObject != null)
				Destroy(gameObject, destroyTime);
			
			return;
		}
		
		if (throwComplete)
		{
			if (useSecondaryBurst)
			{
				if (!burstStopwatch.IsRunning)
				{
					// Clearing the flag makes this block run only once.
					useSecondaryBurst = false;
					
					Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, currentPosition);
					
					LightningBurst.CreateBurst(currentPosition, skillCat, skillID, skillLev + 1, burstRadius, isUltimate);
					
					// Stopping the life stopwatch lets the next FixedUpdate queue destruction.
					lifeStopwatch.IsRunning = false;
				}
			}
			
			return;
		}
		
		base.FixedUpdate();
	}
	
	public override void Update() 
	{
		if (destroyQueued)
			return;
		
		if (delayStarted)
		{
			if (ChaosStopwatch.Check(delayStopwatchID))
			{
				delayStarted = false;
				ChaosStopwatch.Resume(flightStopwatchID);
			}
			
			return;
		}
	}
	
	private void LateUpdate()
	{
		if (throwComplete)
			return;
		
		if (spriteRenderer != null)
			spriteRenderer.sortingLayerName = heightLerpValue > 2f ? "UI" : "Actor";
	}
	
	public void InitJavelin(string givenCat, string givenID, int givenLev, bool givenUlt, float givenStart, float givenEnd, Vector2 givenTarget)
	{
		skillCat = givenCat;
		skillID = givenID;
		skillLev = givenLev;
		isUltimate = givenUlt;
		throwHeight = givenStart;
		
		ForceNewHeights(givenStart, givenEnd);
		ThrowToTargetVector(givenTarget);
		
		if (delayTime > 0f)
		{
			delayStarted = true;
			delayStopwatchID = ChaosStopwatch.Begin(delayTime, false);
			ChaosStopwatch.Pause(flightStopwatchID);
			anim.Play("Form");
		}
	}
	
	public override void InitThrow()
	{
		base.InitThrow();
		
		if (spriteTrans != null)
		{
			currentPosition = transform.position + spriteStartPosition;
			// The tilt leans toward the target. A target 8 units to the right gives 2, clamped to
			// 1, so (1, -1) normalized points down-right at 45 degrees. A target 2 units away
			// gives (0.5, -1), a steeper angle.
			calcRoteVector = new Vector2(Mathf.Clamp((targetPosition.x - currentPosition.x) * 0.25f, -1f, 1f), -1f).normalized;
			
			spriteTrans.localEulerAngles = Globals.GetRotationVector(calcRoteVector);
		}
		
		if (spriteRenderer != null)
		{
			spriteRenderer.enabled = true;
			spriteRenderer.sortingLayerName = "UI";
		}
	}
	
	public override void OnLanding() 
	{
		base.OnLanding();
		
		currentPosition = transform.position;
		LightningBurst.CreateBurst(currentPosition, skillCat, skillID, skillLev, landRadius, isUltimate);
		
		PoolManager.GetPoolItem<ParticleEffect>("BurnMarkXSmallEmitter").Emit(1, currentPosition);
		
		SoundManager.PlayWithDistAndSPR("IonSpike", currentPosition);
		
		// Only continues to the lingering field when the landing circle does not overlap the pit layer;
		// otherwise it is destroyed on the next fixed update.
		if (!Globals.IsCircleClear(currentPosition, 0.25f, ChaosCollisions.layerPit))
		{
			lifeStopwatch.IsRunning = false;
			// A zero destroy time removes the javelin at once, with no lingering field or second
			// burst.
			destroyTime = 0f;
			
			return;
		}
		
		if (!useSecondaryBurst)
		{
			lifeStopwatch.IsRunning = false;
			anim.Play("Fade");
			destroyTime = 0.25f;
			return;
		}
		
		destroyTime = 0f;
		burstStopwatch.IsRunning = true;
		
		if (spriteRenderer != null)
			spriteRenderer.sortingLayerName = "Actor";
		
		// With the default burstRadius of 2.5 the field's radius is 2.25, keeping it just inside
		// the second burst's area.
		PoolManager.GetPoolItem<ParticleEffect>("LightningField").Play(20f, currentPosition, new ParticleSystemOverride()
		{
			radius = burstRadius - 0.25f
		}, burstStopwatch.Delay);
		
		lightningAuraEmitter.SetActive(true);
		lightningEmitter.SetActive(true);
		lightningEmitter.transform.localEulerAngles = -spriteTrans.localEulerAngles;
		
		CameraController.ShakeCamera(0.25f);
	}
}
