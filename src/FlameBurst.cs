/*
 * Provides the fire version of ElementalBurst. Both CreateBurst overloads pass this prefab to the
 * base factory, cast the result and set playEffect. Start then reads playEffect to decide whether
 * to spawn a fire explosion sized by scaleValue.
 */
using UnityEngine;
public class FlameBurst : ElementalBurst
{
	public static readonly string standardSkillID = "FlameBurst", burnSkillID = "FlameBurstBurn";

	private static GameObject prefab;
	public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameBurst.prefab"));
	public override void Start()
	{
		base.Start();
		// Example: a scaleValue of 2 gives the explosion counts (int)30 and (int)50; fractional
		// results are truncated.
		if (playEffect)
			FireExplosion.SpawnExplosion(transform.position, scaleValue, 1, (int)(scaleValue * 15), (int)(scaleValue * 25));
	}

	[HideInInspector]
	public bool playEffect = true;
	/// <summary>
	/// Shared scratch reference: each CreateBurst call overwrites it and then returns it.
	/// </summary>
	private static FlameBurst tempBurst;
	public static FlameBurst CreateBurst(Vector3 givenPosition,
		string skillCategory = "", string skillID = "", int skillLevel = 1,
		float givenScale = 1, bool useEffects = true)
	{
		tempBurst = (FlameBurst)CreateBurst
			(Prefab, givenPosition, skillCategory, skillID, skillLevel, givenScale);
		tempBurst.playEffect = useEffects;
		return tempBurst;
	}

	public static FlameBurst CreateBurst(Vector3 givenPosition, AttackInfo givenAtkInfo,
		float givenScale = 1, bool useEffects = true)
	{
		tempBurst = (FlameBurst)CreateBurst(Prefab, givenPosition, givenAtkInfo, givenScale);
		tempBurst.playEffect = useEffects;
		return tempBurst;
	}
}
