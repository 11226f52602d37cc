/*
 * The implicit parameterless ShieldAndSwordsDecoration constructor runs first; this one then
 * replaces the spawn chance, spacing, spawn group and prefab.
 */
using UnityEngine;

public class AirShieldDeco : ShieldAndSwordsDecoration {

	public AirShieldDeco() {
		spawnChance = 0.12f;
		minDupeDistance = 4f;
		globalSpawnGroup = string.Empty;
		
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirShield.prefab");
	}
}
