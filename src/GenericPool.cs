/*
 * Fills a pool with copies of a prefab at construction, each parked at initSpawnVec under one pool
 * object, and hands out their T components in turn. Items are never checked back in, so GetItem
 * cycles through them whether or not earlier ones are still in use.
 */
using UnityEngine;

public class GenericPool<T> where T : class
{
    private T[] items;
    private int itemIndex = 0;
    private int itemCount = 0;

    public GameObject poolObj;
    public string name;

    public static Vector2 initSpawnVec = new Vector2(-200, 0f);

    public GenericPool(string givenPath, int givenCount = 10, string givenName = "", bool dontDestroyOnLoad = true, Transform givenParent = null)
    {
        InitPool(ChaosBundle.Get(givenPath), givenCount, givenName, dontDestroyOnLoad, givenParent);
    }

    /// <summary>
    /// This overload names the pool after the prefab with "Pool" appended and does not keep it
    /// across scene loads.
    /// </summary>
    public GenericPool(GameObject givenPrefab, int givenCount = 10, Transform givenParent = null)
    {
        InitPool(givenPrefab, givenCount, string.Empty, false, givenParent);
    }

    public int ItemCount
    {
        get
        {
            return itemCount;
        }
    }

    void InitPool(GameObject givenPrefab, int givenCount, string givenName = "", bool givenDestroyOnLoad = true, Transform givenParent = null)
    {
        itemCount = givenCount;
        items = new T[givenCount];
        itemIndex = 0;

        if (givenName == string.Empty)
        {
            givenName = givenPrefab.name + "Pool";
        }

        poolObj = new GameObject(givenName);
        if (givenDestroyOnLoad)
        {
            Object.DontDestroyOnLoad(poolObj);
        }
        poolObj.transform.SetParent(givenParent);

        for (int i = 0; i < itemCount; i++)
        {
            // T comes from GetComponentInChildren, so a prefab without such a component leaves a
            // null slot.
            items[i] = Object.Instantiate(givenPrefab, initSpawnVec, givenPrefab.transform.rotation, poolObj.transform).GetComponentInChildren<T>();
        }
    }

    public T GetItem()
    {
        // The index moves before the read, so the first call returns items[1]; with a count of 3
        // the calls give 1, 2, 0, 1. A count of 0 makes this throw.
        itemIndex++;
        if (itemIndex >= itemCount)
        {
            itemIndex = 0;
        }
        return items[itemIndex];
    }
}
