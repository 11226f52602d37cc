/*
 * Applies a fire damage-over-time under the "BurnStatus" ID. The base class runs the damage ticks,
 * Init spawns a burn visual tied to the hurt entity and plays a flame sound, and CleanUp disables
 * the visual.
 */
using UnityEngine;

public class BurnDoTEffect : DoTEffect
{
	private static GameObject prefab;

	public BurnEffect burnEffect;

	/// <summary>
	/// Loads the burn prefab from the bundle on first access and keeps it in a static field that
	/// all burns share.
	/// </summary>
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/Effects/BurnEffect.prefab");
			}
			return prefab;
		}
	}

	public static string burnStatusStr = "BurnStatus";

	public BurnDoTEffect(string newCat, int newLvl, Entity newEnt, Entity atkEnt)
		: base(newCat, burnStatusStr, newLvl, newEnt, atkEnt)
	{
		dotElement = ElementType.Fire;
	}

	public override void Init()
	{
		base.Init();
		burnEffect = Object.Instantiate(Prefab, parentEntity.transform.position, Quaternion.identity).GetComponent<BurnEffect>();
		burnEffect.entity = parentEntity;
		SoundManager.PlayAudioWithDistance("FlameLight", parentEntity.transform.position);
	}

	public override void CleanUp()
	{
		if (burnEffect != null)
		{
			burnEffect.Disable();
		}
	}
}
