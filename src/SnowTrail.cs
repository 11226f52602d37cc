/*
 * Stretches a snow particle emitter between two points and emits one burst along it, and can
 * destroy itself afterwards. EmitTrail centers the object on the midpoint, scales x to half the
 * distance, rotates it to the segment's angle and starts a stopwatch for the system's duration.
 * Update then destroys the object when destroyAfterEffect is set and that stopwatch reports done.
 */
using UnityEngine;

public class SnowTrail : MonoBehaviour {

	private static GameObject prefab;
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SnowTrail.prefab");
			}
			return prefab;
		}
	}

	ParticleSystem trailEmitter;

	public bool destroyAfterEffect;

	bool trailEmitted;
	int destroyStopwatchID;
	int particleCount;

	void Awake () {
		Transform emitterTransform = transform.Find("SnowEmitter");
		trailEmitter = emitterTransform.GetComponent<ParticleSystem>();
	}

	public void EmitTrail(Vector2 startPos, Vector2 endPos, int givenParticleCount = 0){
		float dist = Vector2.Distance(startPos, endPos);
		float halfDist = dist * 0.5f;
		// Without a given count this is two particles per unit, clamped to 3..50. A 10-unit trail
		// gives 20, a 1-unit trail 3 and a 40-unit trail 50.
		particleCount = givenParticleCount > 0 ? givenParticleCount : Mathf.Clamp((int)(dist * 2f), 3, 50);
		
		Vector3 middlePos = new Vector3((startPos.x+endPos.x) * 0.5f, (startPos.y+endPos.y) * 0.5f, 0f);
		// A reference point on the horizontal line through startPos, used with endPos to measure
		// the trail's angle around startPos.
		Vector3 angleStartPos = new Vector3(startPos.x + halfDist, startPos.y);

		float angle = 360f - Globals.Vector3AngleWithPivot(angleStartPos, startPos, endPos);

		transform.position = middlePos;
		transform.localScale = new Vector3(halfDist, transform.localScale.y, transform.localScale.z);
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, angle);
		// Converts the object's z angle to radians with the opposite sign for the particles.
		trailEmitter.startRotation = -Mathf.Deg2Rad * transform.localEulerAngles.z;
		trailEmitter.Emit(particleCount);
		trailEmitted = true;
		destroyStopwatchID = ChaosStopwatch.Begin(trailEmitter.duration);
	}

	void Update () {
		// Nothing is timed until EmitTrail has run.
		if(!trailEmitted) return;
		if(destroyAfterEffect && ChaosStopwatch.Check(destroyStopwatchID)){
			Destroy(gameObject);
		}
	}
}
