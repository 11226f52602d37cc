/*
 * Keeps its attack collider on from Start until a quick stopwatch created with 0.25 stops running.
 * Update then turns the collider off a single time and destroys the object 1 s later.
 */
using UnityEngine;

public class StunBurst : MonoBehaviour
{
	private static GameObject prefab;
	public Attack attack;
	public CircleCollider2D atkCollider;
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
	private bool destroyQueued;

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/StunBurst.prefab"));

	private void Start()
	{
		atkStopwatch.IsRunning = true;
		atkCollider.enabled = true;
		SoundManager.PlayWithDistAndSPR("GroundSlam", base.transform.position);
		SoundManager.PlayWithDistAndSPR("WindBlastSharp", base.transform.position);
	}

	private void Update()
	{
		if (!destroyQueued && !atkStopwatch.IsRunning)
		{
			destroyQueued = true;
			atkCollider.enabled = false;
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject, 1f);
			}
		}
	}
}
