/*
 * Headgear item that, while active, adds a 20% multiplicative mod to its parent entity's heal stat
 * and loads its headgear visual from a cached prefab.
 */
using UnityEngine;

public class StatueCamo : HeadgearItem
{
	public static string staticID = "StatueCamo";

	static GameObject _prefab;
	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
				_prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/ElvenEars.prefab");
			return _prefab;
		}
	}

	NumVarStatMod healMod;
	protected override string ExtraInfo { get { return PercentToStr(healMod, "+"); } }

	public StatueCamo() : base()
	{
		ID = staticID;
		category = Category.Defense;

		headgearPrefab = Prefab;
		healMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
	}

	public override void Activate()
	{
		// The base headgear activation runs before the heal mod is applied.
		base.Activate();

		SetModStatus(true);
	}

	public override void Deactivate()
	{
		base.Deactivate();

		SetModStatus(false);
	}

	void SetModStatus(bool givenStatus)
	{
		// With no parent entity, the heal mod is neither applied nor removed.
		if (parentEntity != null)
		{
			parentEntity.health.healModifierStat.Modify(healMod, givenStatus);
		}
	}
}
