/*
 * Builds a wave segment that stops at walls and obstacles and leaves fire marks. Each ActivateWave
 * hides the activated pooled attack after 0.125 s. Unless the segment hit the stop mask, it also
 * drops a short burn mark and smoke there. StopWave adds a fire burst at the activation point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class FlameCrossWave : Wave
{
	private static GameObject prefab;
    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameCrossWave.prefab"));
	private Vector2 currentPosition;

	public override void Start()
	{
		base.Start();
		stopLayerMask = ChaosCollisions.layerAllWallAndObst;
	}
	private static WaitForSeconds waitForAtkDelay = new WaitForSeconds(.125f);
	public override void ActivateWave()
	{
		base.ActivateWave();
		// This is scheduled before the layerMaskHit return, so the attack is hidden even when the
		// segment is blocked.
		StartCoroutine(DisableObject(wavePoolAttacks[waveCount].gameObject));
		if (layerMaskHit) return;

		currentPosition = wavePoolTrans[waveCount].position;
		PoolManager.GetPoolItem<ParticleEffect>("BurnMarkSmallEmitter").Emit
			(1, currentPosition, new ParticleSystemOverride()
			{
				startLifetime = .5f
			});
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(2, currentPosition);
	}
	private IEnumerator DisableObject(GameObject givenObj)
	{
		yield return waitForAtkDelay;
		// The object may be destroyed during the delay, and Unity's null check covers that case.
		if (givenObj != null)
			givenObj.SetActive(false);
	}
	public override void StopWave(bool stop = true)
	{
		// This is tested before base.StopWave runs, so the burst depends on the state from before
		// this stop.
		if (!stopSpawning)
		{
			PoolManager.GetPoolItem<FireBurst>().EmitSingle
			(3, activationPosition);
		}
		base.StopWave(stop);
	}
}
