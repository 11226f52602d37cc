/*
 * Runs the child particle systems as a shrinking vortex around a target transform. Play moves the
 * object to the target and either starts at once or starts a delay stopwatch, which Update watches
 * before starting playback. While playing, Update lerps every child's shape radius from
 * startRadius toward endRadius by the stopwatch's elapsed fraction over rotationTime. Once the
 * target becomes null, Update stops the effect and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

/// <summary>
/// Visual controller for the vortex particle effect.
/// </summary>
public class VortexParticleEffect : MonoBehaviour
{
	private int pSysCount = 0;
	private ParticleSystem[] pSysArray = null;
	/// <summary>
	/// These are cached module structs. Setting a field on a Unity module copy writes through to
	/// its particle system, which is why radius and enabled are assigned on these array elements.
	/// </summary>
	private ParticleSystem.ShapeModule[] pSysShapeArray = null;
	private ParticleSystem.MainModule[] pSysMainArray = null;
	private ParticleSystem.EmissionModule[] pSysEmissionArray = null;

	public float startRadius = 3;
	public float endRadius = 0.5f;
	public float rotationTime = 1;
	private float calcRadius = 0;
	private int vortexStopwatchID = -1;
	public Vector2 startAngleRange = new Vector2();
	private Transform parentTrans = null;

	private bool isPlaying = false;

	void Start()
	{
		pSysArray = GetComponentsInChildren<ParticleSystem>();
		pSysCount = pSysArray.Length;
		pSysShapeArray = new ParticleSystem.ShapeModule[pSysCount];
		pSysMainArray = new ParticleSystem.MainModule[pSysCount];
		pSysEmissionArray = new ParticleSystem.EmissionModule[pSysCount];

		for (int i = 0; i < pSysCount; i++)
		{
			pSysShapeArray[i] = pSysArray[i].shape;
			pSysShapeArray[i].radius = startRadius;
			pSysMainArray[i] = pSysArray[i].main;
			pSysEmissionArray[i] = pSysArray[i].emission;
			pSysEmissionArray[i].enabled = false;
		}
	}

	void Update()
	{
		if (parentTrans == null)
		{
			Stop();
			return;
		}

		// This checks whichever stopwatch is current: the delay one from Play or the rotationTime
		// one from PlayImmediate. Each time it returns true, playback restarts with a fresh
		// rotationTime stopwatch and the radius is reset to startRadius.
		if (ChaosStopwatch.Check(vortexStopwatchID))
		{
			PlayImmediate();
		}

		if (isPlaying == true)
		{
			// Example: startRadius 3, endRadius 0.5 and 40% elapsed give 3 + (0.5 - 3) * 0.4 =
			// 2.0.
			calcRadius = Mathf.Lerp(startRadius, endRadius, ChaosStopwatch.GetTimePercentage(vortexStopwatchID));

			for (int i = 0; i < pSysCount; i++)
			{
				pSysShapeArray[i].radius = calcRadius;
			}
		}
	}

	public void Play(Transform givenTrans, float delayTime = 0)
	{
		if (givenTrans == null)
		{
			return;
		}

		parentTrans = givenTrans;
		// The position is copied only once, so the effect does not follow the target afterwards.
		transform.position = parentTrans.position;

		if (delayTime <= 0)
		{
			PlayImmediate();
		}
		else
		{
			SetPlayVars(delayTime);
		}
	}

	private void PlayImmediate()
	{
		isPlaying = true;
		SetPlayVars(rotationTime);

		for (int i = 0; i < pSysCount; i++)
		{
			pSysShapeArray[i].radius = startRadius;
			pSysEmissionArray[i].enabled = true;
			// Scales the simulation to the rotation length, so rotationTime 2 gives half speed.
			pSysMainArray[i].simulationSpeed = 1.0f / rotationTime;
			pSysArray[i].Play(false);
		}
	}

	private void SetPlayVars(float givenTime)
	{
		gameObject.SetActive(true);
		vortexStopwatchID = ChaosStopwatch.Begin(givenTime, false);

		if (startAngleRange.x == startAngleRange.y)
		{
			transform.localEulerAngles = new Vector3(0, 0, startAngleRange.x);
		}
		else
		{
			transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(startAngleRange.x, startAngleRange.y));
		}
	}

	public void Stop()
	{
		isPlaying = false;
		ChaosStopwatch.Stop(vortexStopwatchID);

		for (int i = 0; i < pSysCount; i++)
		{
			pSysEmissionArray[i].enabled = false;
			pSysArray[i].Stop(false);
		}

		gameObject.SetActive(false);
	}
}
