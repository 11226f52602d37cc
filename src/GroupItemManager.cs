using System.Collections.Generic;

/// <summary>
/// Maps each group item's ID to the IDs of its members, in the order the items are listed in
/// LootManager.completeItemDict. A member names its group through parentGroupID.
/// </summary>
public static class GroupItemManager
{
    private static Dictionary<string, List<string>> _groupsDict;

    public static Dictionary<string, List<string>> groupsDict
    {
        get
        {
            if (_groupsDict == null)
            {
                _groupsDict = new Dictionary<string, List<string>>();

                foreach (Item item in LootManager.completeItemDict.Values)
                {
                    if (item.parentGroupID == string.Empty)
                    {
                        continue;
                    }

                    if (!_groupsDict.ContainsKey(item.parentGroupID))
                    {
                        _groupsDict[item.parentGroupID] = new List<string>();
                    }

                    _groupsDict[item.parentGroupID].Add(item.ID);
                }
            }

            return _groupsDict;
        }
    }
}
