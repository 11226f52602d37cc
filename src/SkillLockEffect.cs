using UnityEngine;

/// <summary>
/// Holds a shared prefab loaded on first use.
/// </summary>
public class SkillLockEffect : BaseEffect {
	// Static prefab to Instantiate across the game
	private static GameObject prefab;
	public static GameObject Prefab{
		get{
			if(prefab == null){
				prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SkillLockEffect.prefab");
			}
			return prefab;
		}
	}
}
