/*
 * Emits a particle burst spread along the segment between two points and reuses one override
 * object for it. Emit sets a count of three particles per unit, clamped to 5..50. It centers the
 * override on the midpoint, sets its radius to half the length and its angle to the segment's
 * direction, then calls the base Emit with it.
 */
using UnityEngine;

public class TrailEmitter : ParticleEffect {

	/// <summary>
	/// Reused on every call, so values set for one trail stay in it for the next.
	/// </summary>
	ParticleSystemOverride pSysOverride;
	float angleOffset;
	float trailDist;
	float halfTrailDist;
	int calculatedParticleCount;
	Vector3 angleStartPos;

	public override void Awake(){
		base.Awake();
		pSysOverride = new ParticleSystemOverride();
	}

	public void Emit(Vector2 startPos, Vector2 endPos, int particleCountOverride = -1){
		trailDist = Vector2.Distance(startPos, endPos);
		halfTrailDist = trailDist * .5f;
		// For example, 4 units give 12 particles, 1 unit gives 5 and 20 units give 50. Any
		// override other than -1 replaces the computed count.
		calculatedParticleCount = Mathf.Clamp((int)(trailDist * 3f), 5, 50);
		if(particleCountOverride != -1) calculatedParticleCount = particleCountOverride;
		angleStartPos = new Vector3(startPos.x + halfTrailDist, startPos.y);

		pSysOverride.position = (startPos + endPos) * 0.5f;
		pSysOverride.radius = 0.5f * Vector2.Distance(startPos, endPos);
		pSysOverride.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, (360f - Globals.Vector3AngleWithPivot(angleStartPos, startPos, endPos)) + angleOffset);
		pSysOverride.startRotation = -Mathf.Deg2Rad * transform.localEulerAngles.z;
		
		Emit(calculatedParticleCount, null, pSysOverride);
	}
}
