/// <summary>
/// Coin tiers with explicit values, from Bronze at zero to Gold at two.
/// </summary>
public enum CoinType { Bronze = 0, Silver = 1, Gold = 2 }
