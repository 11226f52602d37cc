/*
 * Builds a trail from repeated particle sections placed from endPos back toward startPos in
 * half-unit steps, each rotated to the trail direction. Emit runs at once, or with a positive
 * delay starts EmitDelayed, which waits and then calls Emit again with zero delay. The section
 * nearest endPos can be drawn by one particle from a pooled end effect. The other sections go
 * through effectEmitter with shared EmitParams, whose color and lifetime are reset to the system
 * defaults when none is given. halfUnitLength comes from Start, so the spacing depends on Start
 * having run.
 */
using UnityEngine;
using System.Collections;
using Chaos.ParticleSystemExtensions;

public class SectionedTrailEmitter : ParticleEffect {

	private ParticleSystem.EmitParams emitParams;

	public string endEmitterName = string.Empty;
	public float unitLength = 1f, rotationOffset = 0f;
	/// <summary>
	/// Caps the loop. With unitLength 1 the step is 0.5, so 50 iterations reach at most 25 units
	/// from endPos.
	/// </summary>
	private int maxEmits = 50;
	private float halfUnitLength;
	private Vector2 emitOffset, nextEmitPos;
	private Vector2 trailVector;
	private float trailDist, halfTrailDist, fullTrailDist;
	private int emitCount;

	private float curRotation;
	private bool snapped;

	void Start(){
		emitParams = new ParticleSystem.EmitParams();
		halfUnitLength = unitLength * .5f;
	}

	public IEnumerator EmitDelayed(Vector2 startPos, Vector2 endPos, int particleCountOverride = -1, bool emitEveryOther = false, float roundUpValue = -1f, bool snapToFit = true, float startLifetime = -1, float delayTime = 0f, Color32? startColor = null, bool useEndEmitter = true, Vector3? boxThickness = null, string sortingLayer = null){
		// Sets the base class's delayRunning flag for the length of the wait.
		delayRunning = true;
		yield return new WaitForSeconds(delayTime);
		Emit(startPos, endPos, particleCountOverride, emitEveryOther, roundUpValue, snapToFit, startLifetime, 0, startColor, useEndEmitter, boxThickness, sortingLayer);
		delayRunning = false;
		yield break;
	}

	public void Emit(Vector2 startPos, Vector2 endPos, int particleCountOverride = -1, bool emitEveryOther = false, float roundUpValue = -1f, bool snapToFit = true, float startLifetime = -1, float delayTime = 0f, Color32? startColor = null, bool useEndEmitter = true, Vector3? boxThickness = null, string sortingLayer = null){
		gameObject.SetActive(true);
		if(delayTime > 0f){
			StartCoroutine(EmitDelayed(startPos, endPos, particleCountOverride, emitEveryOther, roundUpValue, snapToFit, startLifetime, delayTime, startColor, useEndEmitter, boxThickness, sortingLayer));
			return;
		}
		// In local simulation space, particle positions are relative to the emitter, so this
		// object's position is subtracted from each world point.
		emitOffset = effectEmitter.simulationSpace == ParticleSystemSimulationSpace.Local ? (Vector2)transform.position : Vector2.zero;
		fullTrailDist = Vector2.Distance (startPos, endPos);
		halfTrailDist = trailDist * .5f;
		trailVector = (endPos-startPos).normalized;

		// The angle comes from the direction pointing back from endPos to startPos; it is negated
		// and then rotationOffset is added.
		curRotation = -Globals.GetRotationVector((startPos-endPos).normalized).z + rotationOffset;

		snapped = false;
		for(emitCount=0; emitCount<maxEmits; ++emitCount){
			if(emitEveryOther && emitCount%2 != 0) continue;
			// Each step moves a further half unit back from endPos. With unitLength 2, emitCount
			// 0, 1 and 2 give points 1, 2 and 3 units before endPos.
			nextEmitPos = endPos - trailVector * halfUnitLength * (emitCount+1);
			trailDist = Vector2.Distance (nextEmitPos, startPos);
			// Stops once a step would land beyond startPos.
			if(Vector2.Distance(endPos, nextEmitPos) > fullTrailDist){
				break;
			}
			// When roundUpValue is positive, a final section that would land closer to startPos
			// than that value is dropped.
			if(roundUpValue > 0f && trailDist < roundUpValue){
				break; // Do not emit the last one that does not -quite- reach endpoint
			}
			// A step that lands under half a unit from startPos is moved to exactly half a unit
			// from it and ends the loop, or the loop ends without it when snapToFit is false. With
			// a half unit of 1 and a 2.4-unit trail, the second step lands 0.4 from startPos and
			// is moved to 1.
			if(trailDist < halfUnitLength){
				if(snapToFit){
					snapped = true;
					nextEmitPos = startPos + trailVector * halfUnitLength;
				}else{
					break;
				}
			}
			emitParams.position = nextEmitPos - emitOffset;
			emitParams.rotation = curRotation;
			if(startColor != null){
				emitParams.startColor = (Color32)startColor;
			}else{
				emitParams.ResetStartColor();
			}
			if(startLifetime >= 0f){
				emitParams.startLifetime = startLifetime;
			}else{
				emitParams.ResetStartLifetime();
			}

			// Box size and sorting layer are set on every pass, with a fallback to
			// initialSettings, so values from an earlier call do not persist.
			if(boxThickness != null){
				shapeMod.box = (Vector3)boxThickness;
			}else{
				shapeMod.box = initialSettings.boxThickness;
			}

			if(sortingLayer != null){
				effectEmitter.SetSortingLayer(sortingLayer);
			}else{
				effectEmitter.SetSortingLayer(initialSettings.sortingLayer);
			}

			// The first section, nearest endPos, uses the pooled end effect instead of
			// effectEmitter. Its override is built only when a color or lifetime was given.
			if(emitCount == 0 && useEndEmitter && endEmitterName != null && endEmitterName != string.Empty){
				ParticleEffect endEffect = PoolManager.GetPoolItem<ParticleEffect>(endEmitterName);
				endEffect.Emit (1, nextEmitPos, (startColor == null && startLifetime < 0f) ? null : new ParticleSystemOverride{startColor = startColor, startLifetime = startLifetime}, new Vector3(0, 0, -(curRotation+rotationOffset)));
			}else{
				// -1 means one particle per section.
				effectEmitter.Emit(emitParams, particleCountOverride == -1 ? 1 : particleCountOverride);
			}
			if(snapped){
				break;
			}
		}
	}
}
