/*
 * Runs a delayed wire strike. Initialize stores the origin, direction and skill data and starts a
 * 0.125 s wait. After that wait, Update runs once to cast the line against walls, fit a box hit
 * area along it, spawn a projectile at its far end, emit the trails and start a second delay. The
 * projectile then travels back while the wire trail is redrawn to it every 0.02 s under a 3 s
 * return stopwatch. When the projectile's reset event calls ProjectileReturned, or when that
 * stopwatch ends, Update clears the trail and destroys this object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;

public class MortalCoil : MonoBehaviour
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab != null ? prefab : prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/MortalCoil.prefab"); } }
	public float returningSnapDistance = 2f;
	public float delayStopwatchTime = 0.125f; // time stopwatch before the corpse returns
	/// <summary>
	/// Width of the box hit area across the line; its other dimension is the line length.
	/// </summary>
	float attackDiameter = 1f;
	public float attackRange = 8f;
	string skillID = string.Empty, skillCategory = string.Empty;
	MortalCoilProjectile mortalCoilProj;
	public ChaosQuickStopwatch delayStopwatch;
	ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.125f);
	public ChaosQuickStopwatch returnStopwatch = new ChaosQuickStopwatch(3f);
	public bool goThroughWalls;
	public bool attackStarted = false;
	public bool attackCreated = false;
	public bool attackComplete = false;
	bool lightningEffectPlayed = false;
	bool skillIsUltimate;
	Vector2 lineStartPos, lineEndPos;
	float lineLength;
	Vector2 attackVec;
	Transform parentTrans;
	/// <summary>
	/// Keeps the hit box enabled through one FixedUpdate before it is turned off.
	/// </summary>
	bool attackColliderFrameSkipped = false;
	public Attack attackBox;
	SectionedTrailEmitter curTrailEmitter;
	ChaosQuickStopwatch returnUpdateStopWatch;
	float returnUpdateTime = 0.02f; // Actualize the trail size this often
	void Awake ()
	{
		attackBox = transform.Find("AttackBox").GetComponent<Attack>();
	}
	public void Initialize (Vector3 startPosition, Vector2 attackVector, string givenCategory, string givenID, bool givenUlt, Transform parentTransform = null, float atkRange = 8f)
	{
		lineStartPos = startPosition;
		attackVec = attackVector;
		attackStarted = false;
		attackCreated = false;
		attackComplete = false;
		lightningEffectPlayed = false;
		attackRange = atkRange;
		returnUpdateStopWatch = new ChaosQuickStopwatch(returnUpdateTime);
		delayStopwatch = new ChaosQuickStopwatch(delayStopwatchTime);
		// Update does nothing until this 0.125 s stopwatch stops.
		attackStopwatch.IsRunning = true;
		skillID = givenID;
		skillCategory = givenCategory;
		skillIsUltimate = givenUlt;
		parentTrans = parentTransform;
	}
	void FixedUpdate ()
	{
		if(attackBox.collider.enabled)
		{
			// The first physics step after InitAttackBox only sets the flag, and the second
			// disables the collider, so physics has one step to report hits.
			if(!attackColliderFrameSkipped)
			{
				attackColliderFrameSkipped = true;
				return;
			}
			attackBox.collider.enabled = false;
		}
	}
	void Update ()
	{
		if(!attackStarted)
		{
			if(attackStopwatch.IsRunning) return;
			attackStarted = true;
		}
		if(!attackCreated) // Create Wire Attack
		{
			// The line stops at the first wall or obstacle, so lineLength can be shorter than
			// attackRange.
			SetLineVars();
			InitAttackBox();
			CreateMortalCoilProj(lineEndPos);
			CameraController.ShakeCamera(1f);
			// The lightning trail ends one unit short of the end point; for a clear 8-unit line it
			// stops at 7 units.
			PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosLightningTrail").Emit(lineStartPos, lineEndPos - (lineEndPos - lineStartPos).normalized, -1, true);
			PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosWireTrail").Emit(lineStartPos, lineEndPos, -1, false);
			delayStopwatch.IsRunning = true;
			attackCreated = true;
		}
		// During the delay the trail is redrawn only if the projectile already reports that it is
		// returning, and the return stopwatch starts once the delay ends.
		if(!attackComplete)
		{
			ReadjustTrailLength();
			if(delayStopwatch.IsRunning) return;
			returnStopwatch.IsRunning = true;
			attackComplete = true;
		}
		else if(mortalCoilProj != null && returnStopwatch.IsRunning)
		{
			// This check throttles the redraw to one per returnUpdateTime.
			if(!returnUpdateStopWatch.IsRunning)
			{
				ReadjustTrailLength();
			}
		}
		else
		{
			// This branch runs when the projectile is gone or the return stopwatch has stopped.
			if(curTrailEmitter != null) curTrailEmitter.effectEmitter.Clear();
			Destroy(gameObject);
		}
	}
	public void SetLineVars ()
	{
		lineEndPos = Globals.GetLinecastVector(lineStartPos, lineStartPos + (attackVec * attackRange), ChaosCollisions.layerUpperWallAndObst);
		lineLength = Vector2.Distance(lineStartPos, lineEndPos);
	}
	void InitAttackBox ()
	{
		// The box is centred halfway along the line; for example, start (0,0), direction (1,0) and
		// length 6 give a centre of (3,0) and a size of (1,6).
		attackBox.transform.position = lineStartPos + (attackVec * lineLength * 0.5f);
		attackBox.transform.rotation = Globals.GetRotationQuaternion(attackVec);
		(attackBox.collider as BoxCollider2D).size = new Vector2(attackDiameter, lineLength);
		attackBox.SetAttackInfo(skillCategory, skillID, 1, skillIsUltimate);
		attackBox.knockbackOverwriteVector = attackVec;
		attackBox.collider.enabled = true;
		attackColliderFrameSkipped = false;
	}
	public void ReadjustTrailLength ()
	{
		// ReadjustTrailLength does nothing until the projectile reports that it is returning.
		// After that, each redraw clears the previous wire trail and emits a new one from the
		// origin to the projectile's current position.
		if(!mortalCoilProj.boomerangReturning) return;
		if(!returnUpdateStopWatch.IsRunning)
		{
			returnUpdateStopWatch.IsRunning = true;
			if(curTrailEmitter != null)
				curTrailEmitter.effectEmitter.Clear();
			curTrailEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosWireTrail");
			curTrailEmitter.Emit(lineStartPos, mortalCoilProj.transform.position, -1, false);
		}
	}
	void OnDestroy ()
	{
		if(curTrailEmitter != null) curTrailEmitter.effectEmitter.Clear();
		if(mortalCoilProj != null) mortalCoilProj.ResetProjectile();
		if(attackBox.collider.enabled) attackBox.collider.enabled = false;
	}
	void CreateMortalCoilProj (Vector2 spawnPosition)
	{
		// parentTrans.gameObject is read below, so Initialize must receive a non-null
		// parentTransform before the attack is created.
		mortalCoilProj = Globals.ChaosInst<MortalCoilProjectile>(MortalCoilProjectile.Prefab, parentTrans, spawnPosition, Quaternion.identity);
		mortalCoilProj.attackBox.SetAttackInfo(skillCategory, skillID, 2, skillIsUltimate);
		mortalCoilProj.UpdateCalculatedDamage(true);
		mortalCoilProj.resetEventHandler += ProjectileReturned;
		mortalCoilProj.parentObject = parentTrans.gameObject;
		// The projectile spawns at the far end and moves back toward the origin.
		mortalCoilProj.moveVector = -attackVec;
		mortalCoilProj.delayStopwatchTime = delayStopwatchTime;
		mortalCoilProj.returningSnapDistance = returningSnapDistance;
		mortalCoilProj.goThroughWalls = goThroughWalls;
		ChaosBurst.Spawn((Vector3)lineStartPos + ((Vector3)attackVec), 5);
		SoundManager.PlayAudioWithDistance("ChaosFormLong", lineStartPos);
		SoundManager.PlayWithDistAndSPR("ChaosBeamStart", lineStartPos);
	}
	public void ProjectileReturned ()
	{
		// The first call during the return phase unsubscribes and draws a lightning trail to where
		// the projectile ended. Every call stops the return stopwatch, so the next Update goes to
		// the destroy branch.
		if(returnStopwatch.IsRunning && mortalCoilProj != null)
		{
			mortalCoilProj.resetEventHandler -= ProjectileReturned;
			lineEndPos = mortalCoilProj.transform.position;
			PoolManager.GetPoolItem<SectionedTrailEmitter>("ChaosLightningTrail").Emit(lineStartPos, lineEndPos, -1, true);
		}
		returnStopwatch.IsRunning = false;
	}
}
