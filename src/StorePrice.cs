/// <summary>
/// One entry of StorePrices.json: the base price of the item or skill with the given ID.
/// </summary>
[System.Serializable]
public class StorePrice
{
    public string name;
    public int price;
}
