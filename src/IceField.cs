/*
 * Creates a damaging ice field whose attack collider is switched by an interval stopwatch, and
 * destroys the object after the last interval.
 */
using UnityEngine;

public class IceField : MonoBehaviour
{
	private static GameObject prefab;

	[HideInInspector]
	public Attack attack;

	[HideInInspector]
	public float duration = 1f;

	private float hitInterval = 0.5f;

	private int durationStopwatchID = -1;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/IceField.prefab"));

	private void Awake()
	{
		attack = base.transform.Find("AttackBox").GetComponent<Attack>();
		// This overrides any duration set earlier, so Start always uses 10 s.
		duration = 10f;
	}

	private void Start()
	{
		// The interval count is duration divided by hitInterval, rounded: 10 / 0.5 = 20 intervals.
		durationStopwatchID = ChaosStopwatch.Begin(0f, useInterval: true, hitInterval, Mathf.RoundToInt(duration / hitInterval));
		SoundManager.PlayAudioWithDistance("IceField", base.transform.position, null, 24f);
	}

	private void Update()
	{
		// The collider is enabled while an interval runs and disabled on each Ready frame. Done
		// destroys the field.
		switch (ChaosStopwatch.CheckInterval(durationStopwatchID))
		{
		case StopwatchState.Done:
			Object.Destroy(base.gameObject);
			break;
		case StopwatchState.Running:
			attack.collider.enabled = true;
			break;
		case StopwatchState.Ready:
			attack.collider.enabled = false;
			break;
		}
	}
}
