/*
 * Uses vine traps as the pooled columns of a wave: Start caches each column's VineTrap after the
 * base setup, and DestroyColumn ends the trap at that index.
 */
using UnityEngine;


public class VineWave : Wave{
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VineWave.prefab");
			}
			return prefab;
		}
	}

	private static GameObject prefab;

	VineTrap[] vineTraps;
	
	public override void Start () {
		base.Start();
		vineTraps = new VineTrap[wavePoolSize];
		for(int i = 0; i < wavePoolSize; i++){
			vineTraps[i] = wavePoolTrans[i].GetComponent<VineTrap>();
			}
		}
	
	public override void DestroyColumn(int givenCount){		
		if(vineTraps[givenCount] != null){
			vineTraps[givenCount].DestroyVine();
			if(vineTraps[givenCount].gameObject != null && vineTraps[givenCount].gameObject.activeSelf){
				// Unparenting keeps an active vine at its world position instead of following the
				// wave's transform.
				vineTraps[givenCount].transform.SetParent(null);
				}
			}
		}
	}
