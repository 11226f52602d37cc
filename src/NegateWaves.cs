/*
 * Cancels enemy waves that enter this trigger. The wave script is found through the entering
 * collider's WaveCollisionDetector. Waves are skipped when they ignore wave collisions, are not
 * spawning, share this owner, have no attack info, are ultimate, or share this skill category. A
 * player-category negator only cancels waves whose targets include allies. A cancelled wave is
 * told to negate, and the hit gets a camera shake, a large hit spark and a sound.
 */
using System.Collections.Generic;

using UnityEngine;

public class NegateWaves : MonoBehaviour
{
	#region General Vars
	Attack attack;
	Transform otherTrans;
	WaveCollisionDetector otherWCD;
	Wave otherScript;
	List<string> incomingTargetList;
	[HideInInspector] public GameObject parentObject;
	[HideInInspector] public Animator parentAnim;
	public string skillCategory = string.Empty;
	#endregion
	#region Unity Functions
	void Awake ()
	{
		attack = GetComponent<Attack>();
	}
	void Start ()
	{
		// An inspector-set category is kept, and only an empty one is filled from the Attack
		// component.
		if(skillCategory == string.Empty && attack != null && attack.atkInfo != null)
		{
			skillCategory = attack.atkInfo.skillCategory;
		}
	}
	void OnTriggerEnter2D (Collider2D other)
	{
		if(other == null || other.transform == null) return;
		otherTrans = other.transform;
		otherWCD = otherTrans.GetComponent<WaveCollisionDetector>();
		if(otherWCD != null) otherScript = otherWCD.parentWave;
		if(otherScript == null || otherScript.ignoreWaveCollisions || !otherScript.IsSpawning || (otherScript.parentObject != null && otherScript.parentObject == parentObject)
			|| otherScript.waveAtkInfo == null || otherScript.waveIsUltimate) return;
		// The target names decide whether a player-category negator may cancel this wave.
		incomingTargetList = otherScript.waveAtkInfo.targetNames;
		// Do not negate same target category
		if(skillCategory == otherScript.waveSkillCategory) return;
		// If player hits enemy, must be ally
		if(skillCategory.Contains("Player") && !incomingTargetList.Contains(Globals.allyHBStr) && !incomingTargetList.Contains(Globals.allyFCStr)) return;
		// Reaching this point means every filter above has passed.
		otherScript.OnNegate();
		CameraController.ShakeCamera(0.25f);
		PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, otherTrans.position, otherTrans.position);
		SoundManager.PlayAudioWithDistance("ImpactNegate", otherTrans.position, null);
	}
	#endregion
}
