/// <summary>
/// A collection of all item costs.
/// </summary>
[System.Serializable]
public class StorePrices
{
    /// <summary>
    /// Serializable so it can be filled from data as one array.
    /// </summary>
    public StorePrice[] storePrices;
}
