using UnityEngine;

/// <summary>
/// Pvp enemy spawner.
/// </summary>
public class PvpEnemySpawner : MonoBehaviour {
	/// <summary>
	/// The is spawning flag
	/// </summary>
	private bool isSpawning = false;
	
	/// <summary>
	/// The enemy factories within
	/// </summary>
	private EnemyFactory[] enemyFactories;
	
	/// <summary>
	/// Enemy stopwatch
	/// </summary>
	private ChaosQuickStopwatch enemyStopwatch = new ChaosQuickStopwatch(5.0f);
	
	/// <summary>
	/// Difficulty stopwatch
	/// </summary>
	private ChaosQuickStopwatch diffStopwatch = new ChaosQuickStopwatch(20.0f);

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake(){
		enemyFactories = GetComponentsInChildren<EnemyFactory>();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () {
		if (enemyFactories == null || enemyFactories.Length == 0){
			// With no child factories there is nothing to drive, so the component turns itself
			// off.
			this.enabled = false;
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () {
		if (GameController.pvpOn){
			if (!isSpawning){
				//Start Spawning.
				SetFactoryStatus(true);
				// The first pvp frame only switches factories on; timers are checked from the next
				// frame.
				return;
			}
			
			//increment tier.
			if (!diffStopwatch.IsRunning){
				// Each time the 20-second stopwatch stops running, it is restarted and the tier
				// goes up by one.
				diffStopwatch.IsRunning = true;
				GameController.tierCount++;
			}
			
			//restart cleared factories
			if (!enemyStopwatch.IsRunning){
				enemyStopwatch.IsRunning = true;
				foreach(EnemyFactory factory in enemyFactories){
					// Every 5 seconds, a factory is restarted only once all its enemies are gone,
					// so waves never overlap.
					if (factory != null && factory.AllEnemiesCleared()){
						factory.ResetFactory();
						factory.spawning = true;
					}
				}
			}
		}
		else{
			//Stop Spawning
			if (isSpawning){
				SetFactoryStatus(false);
			}
		}
	}
	
	/// <summary>
	/// Sets the factory status.
	/// </summary>
	/// <param name="givenStatus">If set to <c>true</c> given status.</param>
	private void SetFactoryStatus(bool givenStatus){
		isSpawning = givenStatus;
		enemyStopwatch.IsRunning = givenStatus;
		
		//Killing factories via reset() and activating/deactivating spawning flag.
		foreach(EnemyFactory factory in enemyFactories){
			if (factory != null){				
				// Resetting clears a factory's current wave in both directions, on start and on
				// stop.
				factory.ResetFactory();
				factory.spawning = givenStatus;
			}
		}
	
		diffStopwatch.IsRunning = givenStatus;
		
		//need to reset difficulty every time pvp is off.
		GameController.tierCount = 0;
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	private void OnDisable(){
		// Resets the difficulty so it does not carry over when this spawner is turned off.
		GameController.tierCount = 0;
	}
}
