/// <summary>
/// Keeps BannerDecoration's setup and only swaps in the frozen ice banner prefab.
/// </summary>
public class IceBannerFrozenDecoration : BannerDecoration {
	public IceBannerFrozenDecoration() {
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Ice/IceBannerFrozen.prefab");
	}
}
