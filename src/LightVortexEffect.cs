/*
 * Makes a vortex particle effect that can track a transform and stop itself in one call, loading
 * its prefab once from the asset bundle and caching it.
 */
using System;
using UnityEngine;

public class LightVortexEffect : MonoBehaviour
{
	private static GameObject prefab;

	public ParticleSystem partSys;

	private Transform followTrans;

	private bool destroyQueued;

	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/LightVortexEffect.prefab"));
		}
	}

	private void LateUpdate()
	{
		// Following stops once End has run, so the effect stays in place while it fades out.
		if (!destroyQueued && followTrans != null)
		{
			base.transform.position = followTrans.position;
		}
	}

	public void SetFollow(Transform givenTrans)
	{
		followTrans = givenTrans;
	}

	public void Play()
	{
		if (partSys != null)
		{
			partSys.Play();
		}
	}

	public void Stop()
	{
		if (partSys != null)
		{
			partSys.Stop();
		}
	}

	public void End()
	{
		// The flag makes repeated End calls harmless, so only one delayed Destroy is ever
		// scheduled.
		if (!destroyQueued)
		{
			destroyQueued = true;
			Stop();
			if (base.gameObject != null)
			{
				// The 0.25 s delay keeps the object alive briefly after emission stops.
				UnityEngine.Object.Destroy(base.gameObject, 0.25f);
			}
		}
	}
}
