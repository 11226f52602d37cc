/*
 * Handles a punch hit effect with two particle systems. The second system shows only on the final
 * hit, and SetScale matches the collider and emitter sizes.
 */
using UnityEngine;
public class FlamePunch : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlamePunch.prefab"));

	//settings
	private ChaosQuickStopwatch destroyTimer = new ChaosQuickStopwatch(.2f);

	//components
	public Attack attack;
	public ParticleSystem pSys, pSys2;
	private ParticleSystem.ShapeModule shape, shape2;
	public bool isFinalHit;

	//current values
	private bool destroyQueued;

	private void Awake()
	{
		shape = pSys.shape;
		shape2 = pSys2.shape;
	}

	private void Start()
	{
		if (isFinalHit)
			pSys2.gameObject.SetActive(true);
	}

	/// <summary>
	/// Needs Awake to have cached shape first. Example: multiplier 3 sets the collider radius to 3
	/// and multiplies the shape radius by 1.5, while multiplier 2 uses .3 and multiplies it by 0.6.
	/// Repeated calls compound the shape radius.
	/// </summary>
	public void SetScale(float multiplier = 1)
	{
		((CircleCollider2D)attack.collider).radius = multiplier;
		shape.radius *= multiplier * (multiplier > 2 ? .5f : .3f);
		shape2.radius = shape.radius;
	}
    private void Update()
    {
		if (!destroyQueued) return;
		if (destroyTimer.IsRunning) return;

		Destroy(gameObject);
    }
}
