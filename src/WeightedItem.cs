/// <summary>
/// A named entry for WeightedRandomizer. Its chance to be drawn is its weight over the sum of all
/// weights, so a weight of 0 is never drawn while any other entry has weight.
/// </summary>
public class WeightedItem
{
    public int weight;
    public string name;

    public WeightedItem(int newWeight, string newName = "")
    {
        weight = newWeight;
        name = newName;
    }

    public WeightedItem(string newName, int newWeight)
    {
        name = newName;
        weight = newWeight;
    }
}

/// <summary>
/// A weighted entry that carries an object; GetRandomItem callers cast back to read item.
/// </summary>
public class WeightedItem<T> : WeightedItem
{
    public T item;

    public WeightedItem(T newItem, int newWeight) : base(newWeight, newItem == null ? string.Empty : newItem.ToString())
    {
        item = newItem;
    }
}
