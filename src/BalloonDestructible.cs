/*
 * A destructible that sprays pooled confetti bursts at set offsets when it breaks. When marked as
 * an archway it also throws wood debris on both sides, then runs the base break.
 */
using UnityEngine;

public class BalloonDestructible : Destructible {
	public Vector3[] emitPositions;
	public int[] particleCounts;
	public bool breakOnDestroy = false;
	public bool isArchway = false;
	
	private static ParticleSystemOverride _balloonPopOverride = null;
	/// <summary>
	/// Built once on first use and shared by every balloon.
	/// </summary>
	public static ParticleSystemOverride BalloonPopOverride {
		get {
			if (_balloonPopOverride == null) {
				_balloonPopOverride = new ParticleSystemOverride();
				_balloonPopOverride.startSpeed = 10;
				_balloonPopOverride.radius = 0.15f;
			}
			return _balloonPopOverride;
		}
	}
	
	public override void Break() {
		// Emit rubber bands
		for (int index = 0; index < emitPositions.Length; index++) {
			PoolManager.GetPoolItem<ConfettiEffect>("ConfettiEffect").EmitSingle(particleCounts[index],transform.position+emitPositions[index],null,BalloonPopOverride);
		}
		
		// If archway, emit more effects
		if (isArchway) {
			PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(15,transform.position - Vector3.right*2.5f,null);
			PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(15,transform.position + Vector3.right*2.5f,null);
		}
		
		base.Break();
	}
	
	public void OnDestroy() {
		if (breakOnDestroy) { Break(); }
	}
}
