/*
 * Runs a spinning flame attack. Start fixes the total spin as swirlCount full turns from the start
 * angle and times it with a stopwatch of swirlTime per turn. Empowered swirls get a longer, offset
 * hitbox and moved emitters. FixedUpdate follows followTrans, eases progress, rocks the Attack
 * child while spinning the body, plays sounds once per turn, stops the emitters at 90% and calls
 * EndFlameSwirl at 100%. EndFlameSwirl either destroys the object at once or shuts things down and
 * destroys it after one second.
 */
using UnityEngine;

public class FlameSwirl : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameSwirl.prefab"));

	/// <summary>
	/// new hides the inherited Component.rigidbody2D member.
	/// </summary>
	private new Rigidbody2D rigidbody2D;
	[HideInInspector]
	public int swirlCount = 1;
	[HideInInspector]
	public float swirlTime = 0.5f;
	[HideInInspector]
	public bool isEmpowered;
	private ChaosQuickStopwatch swirlStopwatch;

	//components
	[HideInInspector]
	public Attack attack;
	private Transform attackTrans;
	private BoxCollider2D attackCollider;
	public ParticleSystem[] fireEmitters;
	public ParticleSystem trailEmitter;
	private ParticleSystem.ShapeModule[] fireEmitterShapeMods;

	//values
	private Vector3 rotationVector = Vector3.zero;
	private float startRoteValue;
	private int lastRoteCount, lastRoteThreshold;

	private static Vector3
		empoweredEmitterOffset = new Vector3(0, -1.75f, 0),
		empoweredTrailOffset = new Vector3(0, -3.75f, 0);

	//methods
	private void Awake()
	{
		rigidbody2D = GetComponent<Rigidbody2D>();
		attackTrans = transform.Find("Attack");
		attack = attackTrans.GetComponent<Attack>();
		attackCollider = attackTrans.GetComponent<BoxCollider2D>();
	}
	private void Start()
	{
		startRoteValue = transform.localEulerAngles.z;
		// Example: swirlCount 2 and a start angle of 90 give a lerpBound of 810 and, with
		// swirlTime 0.5, a 1 s stopwatch.
		lerpBound = 360 * swirlCount + startRoteValue; //calc this once
		(swirlStopwatch = new ChaosQuickStopwatch(swirlTime * swirlCount))
			.IsRunning = true;

		if(isEmpowered)
		{
			attackCollider.size = new Vector2(.5f, 3.5f);
			attackCollider.offset = new Vector2(0, -1.75f);
			fireEmitterShapeMods = new ParticleSystem.ShapeModule[fireEmitters.Length];
			for (int i = 0; i < fireEmitters.Length; i++)
			{
				var emitter = fireEmitters[i];
				// Emitter 2 only moves to the trail offset and its shape slot stays default, while
				// the other emitters move and get a 1.75 radius.
				if (i == 2) emitter.transform.localPosition = empoweredTrailOffset;
				else
				{
					emitter.transform.localPosition = empoweredEmitterOffset;
					fireEmitterShapeMods[i] = emitter.shape;
					fireEmitterShapeMods[i].radius = 1.75f;
				}
			}
		}
	}

	[HideInInspector]
	public Transform followTrans;
	private float lerpValue, lerpBound;
	private bool emittersActive = true, attackCompleted = false;
	private void FixedUpdate()
	{
		// Following continues after the attack completes, until EndFlameSwirl clears followTrans.
		if (followTrans != null)
			rigidbody2D.MovePosition(followTrans.position);
		if (attackCompleted) return;

		lerpValue = Globals.GetSmoothLerpValue(swirlStopwatch.TimePercentage);
		// The Attack child rocks from -30 to 30 degrees locally while the body turns from
		// startRoteValue to lerpBound.
		rotationVector.z = Mathf.Lerp(-30, 30, lerpValue);
		attackTrans.localEulerAngles = rotationVector;
		rotationVector.z = Mathf.Lerp(startRoteValue, lerpBound, lerpValue);
		// lastRoteThreshold starts at 0 and rises by 360 per sound. With a start of 90 and 2
		// turns, z passes 0 at once and fires the first sound; the second fires past 360, and then
		// lastRoteCount stops further sounds.
		if (lastRoteCount < swirlCount && lastRoteThreshold < rotationVector.z)
		{
			lastRoteThreshold += 360;
			lastRoteCount++;
            SoundManager.PlayAudioWithDistance("FireBlast", transform.position);
            SoundManager.PlayAudioWithDistance("StandardHeavySwing", transform.position);
		}

        transform.localEulerAngles = rotationVector;
		trailEmitter.Emit(5);
		if (emittersActive && lerpValue >= .9f)
		{
			emittersActive = false;
			for (int i = 0; i < fireEmitters.Length; i++)
				fireEmitters[i].Stop();
		}
		if (lerpValue >= 1)
		{ //end
			attackCompleted = true;
			EndFlameSwirl();
		}
	}

    //used to end the swirl 
    public bool destroyImmediate;
    private bool destroyQueued;
    public void EndFlameSwirl()
    {
		if (destroyImmediate)
		{
			Destroy(gameObject);
			return;
		}

		// destroyImmediate is checked before this guard, so it destroys the object at once on any
		// call.
		if (destroyQueued) return;
		destroyQueued = true;

		attackCollider.enabled = false;
		// This is skipped when FixedUpdate already stopped the emitters at 90%.
		if (emittersActive)
		{
			for (int i = 0; i < fireEmitters.Length; i++)
				fireEmitters[i].Stop();
		}

		followTrans = null;
		Destroy(gameObject, 1);
		// Smoke at the local points (1, -2) and (1, -4), turned into world space by the swirl's
		// current rotation.
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit
			(4, transform.TransformPoint(Vector3.down * 2 + Vector3.right), SmokeEmitter.SmokeMedOverride);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit
			(4, transform.TransformPoint(Vector3.down * 4 + Vector3.right), SmokeEmitter.SmokeMedOverride);
	}
}
