/*
 * Stores reference-type values under a string key, or under a Type key in GenericTypeKeyDict, and
 * casts them back with "as" on read. Add throws on a duplicate key, as Dictionary.Add does.
 */
using System.Collections.Generic;

public class GenericDictionary
{
    Dictionary<string, object> _dict = new Dictionary<string, object>();

    public void Add<T>(string key, T value) where T : class
    {
        _dict.Add(key, value);
    }

    public T GetValue<T>(string key) where T : class
    {
        // Returns null both for a missing key and for a stored value that is not a T.
        return (ContainsKey(key)) ? _dict[key] as T : null;
    }

    public bool ContainsKey(string key)
    {
        return _dict.ContainsKey(key);
    }
}


/// <summary>
/// Used when key should be a Type. 
/// </summary>
public class GenericTypeKeyDict
{
    Dictionary<System.Type, object> gtkDict = new Dictionary<System.Type, object>();

    public void Add<T>(System.Type givenKey, T givenVal) where T : class
    {
        gtkDict.Add(givenKey, givenVal);
    }

    public T GetValue<T>(System.Type givenKey) where T : class
    {
        return (gtkDict.ContainsKey(givenKey)) ? gtkDict[givenKey] as T : null;
    }

    public bool ContainsKey(System.Type givenKey)
    {
        return gtkDict.ContainsKey(givenKey);
    }
}
