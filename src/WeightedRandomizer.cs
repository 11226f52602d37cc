using System.Collections.Generic;

/// <summary>
/// Draws entries at random in proportion to their weights. Draws do not remove entries.
/// </summary>
public class WeightedRandomizer
{
    public List<WeightedItem> weightedItems = new List<WeightedItem>();

    public void Add(WeightedItem newItem)
    {
        weightedItems.Add(newItem);
    }

    public void Clear()
    {
        weightedItems.Clear();
    }

    private int TotalWeight
    {
        get
        {
            int total = 0;
            for (int i = 0; i < weightedItems.Count; i++)
            {
                // Negative weights count as 0.
                if (weightedItems[i] != null && weightedItems[i].weight > 0) { total += weightedItems[i].weight; }
            }
            return total;
        }
    }

    /// <summary>
    /// Index into weightedItems of a weighted draw, or -1 when empty. When every weight is 0 the
    /// entries are drawn with equal chance.
    /// </summary>
    public int GetRandomGroupID()
    {
        if (weightedItems.Count == 0) { return -1; }

        int total = TotalWeight;
        if (total <= 0)
        {
            return UnityEngine.Random.Range(0, weightedItems.Count);
        }

        // Range(0, total) gives 0 to total - 1; each entry covers [start, start + weight).
        int roll = UnityEngine.Random.Range(0, total);
        int running = 0;
        for (int i = 0; i < weightedItems.Count; i++)
        {
            if (weightedItems[i] == null || weightedItems[i].weight <= 0) { continue; }
            running += weightedItems[i].weight;
            if (roll < running) { return i; }
        }
        return weightedItems.Count - 1;
    }

    /// <summary>
    /// A weighted draw, or null when there are no entries.
    /// </summary>
    public WeightedItem GetRandomItem()
    {
        int id = GetRandomGroupID();
        if (id < 0) { return null; }
        return weightedItems[id];
    }
}
