/*
 * Applies a chaos damage-over-time that knocks the target back in a random direction. Init spawns
 * a chaos visual and a lunge marker on the target. Each tick moves the marker to a random offset
 * and bursts particles there, and CleanUp disables the visual and destroys the marker.
 */
using UnityEngine;

public class ChaosDotEffect : DoTEffect
{
	private static GameObject prefab;

	public BaseEffect chaosEffect;

	public ChaosLungeMarker chaosMarker;

	private static string sfxStr = "ChaosLightningCrackle";

	private static string vfxStr = "ChaosLightningBurst";

	private static float initDelay = 0.5f;

	private Transform currentTrans;

	private Vector3 fxOffset;

	public static string chaosStatusStr = "ChaosStatus";

	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ChaosEffect.prefab");
			}
			return prefab;
		}
	}

	public ChaosDotEffect(string newCat, int newLvl, Entity newEnt, Entity atkEnt)
		: base(newCat, chaosStatusStr, newLvl, newEnt, atkEnt)
	{
		dotElement = ElementType.Chaos;
		randomFacingDir = true;
	}

	public override void Init()
	{
		base.Init();
		chaosEffect = Globals.ChaosInst<BaseEffect>(Prefab, null, parentEntity.transform.position);
		chaosEffect.entity = parentEntity;
		currentTrans = ((parentEntity.hurtBoxTransform == null) ? parentEntity.transform : parentEntity.hurtBoxTransform);
		chaosMarker = Globals.ChaosInst<ChaosLungeMarker>(ChaosLungeMarker.Prefab, null, parentEntity.transform.position);
		chaosMarker.followTransform.followTransform = parentEntity.hurtBoxTransform;
	}

	public override void CleanUp()
	{
		if (chaosEffect != null)
		{
			chaosEffect.Disable();
		}
		if (chaosMarker != null)
		{
			Object.Destroy(chaosMarker.gameObject);
		}
	}

	public override void InitDotVars()
	{
		base.InitDotVars();
		// Stops the stopwatch that base.InitDotVars just started and starts a new one, so the
		// first tick waits initDelay. The tick count and spacing stay as the base computed them.
		ChaosStopwatch.Stop(damageStopwatchID);
		damageStopwatchID = ChaosStopwatch.Begin(initDelay, useInterval, damageInterval, hitCount);
		// On first application, base.Init runs this before Init assigns currentTrans, so the
		// crackle plays only on later calls, such as a reapplication through DoTManager.AddDot.
		if (currentTrans != null)
		{
			SoundManager.PlayWithDistAndSPR(sfxStr, currentTrans.position);
		}
	}

	public override void OnDamageTick()
	{
		if (currentTrans != null)
		{
			fxOffset = Random.insideUnitCircle * 0.5f;
			chaosMarker.followTransform.followOffset = fxOffset;
			PoolManager.GetPoolItem<ParticleEffect>(vfxStr).Emit(2, currentTrans.position + fxOffset);
		}
	}
}
