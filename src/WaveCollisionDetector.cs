/*
 * Forwards 2D trigger entries to subscribers. Wave uses these to detect clashes. The detector
 * prefab is loaded once and shared.
 */
using UnityEngine;

public class WaveCollisionDetector : MonoBehaviour
{
	private static GameObject prefab;
	[HideInInspector] public Wave parentWave;

	public delegate void WaveCollisionEventHandler( Collider2D col );
	public WaveCollisionEventHandler waveCollisionEventHandler;

	public static GameObject Prefab
	{
		// The prefab is loaded on first access, then cached.
		get { return prefab ?? ( prefab = ChaosBundle.Get( "Assets/Prefabs/AreaEffects/WaveCollisionDetector.prefab" ) ); }
	}

	public void AnnounceCollisionEvent( Collider2D col )
	{
		if ( waveCollisionEventHandler != null ) waveCollisionEventHandler( col );
	}


	void OnTriggerEnter2D( Collider2D col )
	{
		AnnounceCollisionEvent( col );
	}
}
