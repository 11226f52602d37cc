/*
 * On breaking, hides the child candles Candle0 to Candle2 and puffs small and regular smoke above
 * each one.
 */
using UnityEngine;

public class Candelabra : Destructible {
	
	public override void Break() {
		base.Break();
		{
			int index;
			Transform candleTrans;
			for (index = 0; index < 3; index++) {
				// Each child must exist, since the result is used directly.
				candleTrans = transform.Find("Candle"+index);
				// Extinguish candle without bursting into flame
				candleTrans.gameObject.SetActive(false);
				PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(4,candleTrans.position+Vector3.up*1.25f);
				PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3,candleTrans.position+Vector3.up);
			}
		}
	}
}
