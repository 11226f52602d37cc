/*
 * Fires repeated thunder blasts at its position inside a lightning field. Start makes the first
 * blast, and each ready tick of an interval stopwatch makes another. When the stopwatch is done,
 * the field stops and the object is destroyed.
 */
using Chaos;
using UnityEngine;

public class ThunderBeacon : MonoBehaviour
{
	private static GameObject prefab;
	private string skillCategory = string.Empty;
	private string skillID = string.Empty;
	private int burstCount = 1;
	private float burstInterval = 1f;
	private int burstStopwatchID = -1;
	private float burstRadius = 3f;
	private bool destroyQueued;
	private ThunderBlast currentTB;
	private ParticleEffect currentLF;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderBeacon.prefab"));

	/// <summary>
	/// Only takes effect if called before Start, which uses these values for the first blast, the
	/// stopwatch and the field.
	/// </summary>
	public void Initialize(string givenCat, string givenID, int givenCount, float givenInterval, float givenRadius)
	{
		skillCategory = givenCat;
		skillID = givenID;
		burstCount = givenCount;
		burstInterval = givenInterval;
		burstRadius = givenRadius;
	}

	private void Start()
	{
		CreateBlast();
		// The stopwatch receives burstCount - 1 because one blast is already made above.
		burstStopwatchID = ChaosStopwatch.Begin(burstInterval, true, burstInterval, burstCount - 1);
		currentLF = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
		// The field radius is half a unit inside the blast radius, so a radius of 3 gives 2.5.
		currentLF.Play(5f, base.transform.position, new ParticleSystemOverride
		{
			radius = burstRadius - 0.5f
		});
	}

	private void Update()
	{
		if (destroyQueued)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval(burstStopwatchID))
		{
		case StopwatchState.Running:
			break;
		case StopwatchState.Ready:
			CreateBlast();
			break;
		case StopwatchState.Done:
			destroyQueued = true;
			if (currentLF != null)
			{
				currentLF.Stop();
			}
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject, 0.25f);
			}
			break;
		}
	}

	private void CreateBlast()
	{
		currentTB = Globals.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, null, base.transform.position);
		currentTB.SetSkillData(skillCategory, skillID, 1);
		currentTB.atkRadius = burstRadius;
		// These values are set before the blast's own Start reads delayTime to begin its delay
		// stopwatch.
		currentTB.delayTime = 0f;
	}
}
