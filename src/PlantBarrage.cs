/*
 * Moves a cactus attack back and forth along a line, or orbits it around a transform, while an
 * interval stopwatch pulses its hit collider hitCount times. Initialize must run before Start,
 * because Start reads hitDelay, hitCount and moveTime. InitOrbit must also come before Start to
 * skip the line movement. When the intervals finish, Reset plays a destroy clip and removes the
 * object after 0.5 s.
 */
using UnityEngine;

public class PlantBarrage : MonoBehaviour
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab != null ? prefab : prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PlantBarrage.prefab"); } }
	public int hitCount = 10;
	public float hitDelay = 0.25f;
	int hitCDStopwatchID;
	bool destroyQueued;
	int pongCount = 3;
	public Animator cactusAnim;
	public Movement movement;
	public Attack attack;
	public CircleCollider2D attackCollider;
	public ParticleSystem thornPartSys;
	bool isEmpowered;
	ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.2f);
	Vector2 startPosition, endPosition;
	int moveStopwatchID;
	float moveTime, moveLerpValue;
	bool moveCompleted;
	public void Initialize(bool givenEmp, Vector2 givenStart, Vector2 givenEnd, int givenPong, int givenCount, float givenDelay)
	{
		isEmpowered = givenEmp;
		startPosition = givenStart;
		// The end point is clipped at the first collider on any layer.
		endPosition = Globals.GetLinecastVector(givenStart, givenEnd, ChaosCollisions.layerAll);
		pongCount = givenPong;
		hitCount = givenCount;
		hitDelay = givenDelay;
		// The full back-and-forth lasts as long as all the hits; for example, 10 hits at 0.25 s
		// take 2.5 s.
		moveTime = givenCount * hitDelay;
	}
	Transform orbitTrans;
	bool useOrbit;
	public void InitOrbit (Transform givenTrans, Vector2 givenVector)
	{
		useOrbit = true;
		orbitTrans = givenTrans;
		movement.InitOrbitAngle(givenVector, true);
		cactusAnim.Play("AttackAlt", -1, 0);
	}
	void Start ()
	{
		hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, hitCount);
		if(!useOrbit) moveStopwatchID = ChaosStopwatch.Begin(moveTime);
		else cactusAnim.Play("SpawnAlt", -1, 0);
		SpawnFloorCrack();
	}
	void FixedUpdate()
	{
		if(destroyQueued) return;
		// The collider is on while an interval runs and off between intervals, and the Done state
		// ends the attack.
		switch(ChaosStopwatch.CheckInterval(hitCDStopwatchID))
		{
			case StopwatchState.Running: attackCollider.enabled = true; break;
			case StopwatchState.Ready: attackCollider.enabled = false; break;
			case StopwatchState.Done: Reset(); break;
		}
		if(useOrbit)
		{
			if(orbitTrans != null)
			{
				movement.OrbitTarget(orbitTrans.position);
			}
		}
		else if(!moveCompleted)
		{
			// Progress is scaled by pongCount and then folded by PingPong. With pongCount 3, 50%
			// progress gives 1.5, which folds to 0.5 on the way back toward the start. Movement
			// ends at 3.
			moveLerpValue = ChaosStopwatch.GetTimePercentage(moveStopwatchID) * pongCount;
			moveCompleted = moveLerpValue >= pongCount;
			moveLerpValue = Mathf.PingPong(moveLerpValue, 1);
			transform.position = Vector2.Lerp(startPosition, endPosition, moveLerpValue);
			// A squeak plays at most every 0.2 s, and its pitch rises with distance from the
			// start.
			if(!audioStopwatch.IsRunning)
			{
				audioStopwatch.IsRunning = true;
				if(isEmpowered) SoundManager.PlayAudioWithDistance("Squeak1", transform.position, null, 24, 0.15f, Mathf.Lerp(0.625f, 1.5f, moveLerpValue));
				else SoundManager.PlayAudioWithDistance("Squeak0", transform.position, null, 24, 0.15f, Mathf.Lerp(0.8f, 1.25f, moveLerpValue));
			}
		}
	}
	void Reset ()
	{
		// Reset can be reached again from later FixedUpdate states, so the flag keeps the teardown
		// to a single run.
		if(destroyQueued) return;
		destroyQueued = true;
		attackCollider.enabled = false;
		thornPartSys.Stop();
		if(useOrbit)
		{
			cactusAnim.Play("DestroyAlt", -1, 0);
		}
		else
		{
			cactusAnim.Play("Destroy", -1, 0);
		}
		Destroy(gameObject, 0.5f);
	}
	public void SpawnFloorCrack ()
	{
		PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p33);
	}
}
