/// <summary>
/// Stores game settings in three typed key-value tables plus fixed slots for run history and for
/// two players' loadouts, and is marked serializable. Each typed getter saves its default on a
/// first read, so reading a key also adds it. Before use, the array accessors rebuild arrays that
/// are null or too short. The constructor calls Reset to set the defaults.
/// </summary>
[System.Serializable]
public class GameVars
{
    private System.Collections.Generic.Dictionary<GameVarsKey, bool> boolDict;
    private System.Collections.Generic.Dictionary<GameVarsKey, int> intDict;
    private System.Collections.Generic.Dictionary<GameVarsKey, string> strDict;

    private RunHistoryEntry[] runEntries;
    private LoadoutEntry[] p1Loadouts;
    private LoadoutEntry[] p2Loadouts;

    public GameVars()
    {
        Reset();
    }

    public void Reset()
    {
        boolDict = new System.Collections.Generic.Dictionary<GameVarsKey, bool>();
        intDict = new System.Collections.Generic.Dictionary<GameVarsKey, int>();
        strDict = new System.Collections.Generic.Dictionary<GameVarsKey, string>();

        // Only these keys are seeded here; any other key gets its default the first time a getter
        // reads it.
        boolDict[GameVarsKey.NewUpdate] = false;

        intDict[GameVarsKey.TitleBG]    = 0;
        intDict[GameVarsKey.BgmTrack]   = 0;

        runEntries = new RunHistoryEntry[3];
        p1Loadouts = new LoadoutEntry[6];
        p2Loadouts = new LoadoutEntry[6];
    }

    public bool GetBoolValue(GameVarsKey givenKey)
    {
        if (boolDict.ContainsKey(givenKey))
            return boolDict[givenKey];

        // The default is stored so that later reads find the key.
        boolDict[givenKey] = false;
        return false;
    }

    public int GetIntValue(GameVarsKey givenKey)
    {
        if (intDict.ContainsKey(givenKey))
            return intDict[givenKey];

        intDict[givenKey] = 0;
        return 0;
    }

    public string GetStrValue(GameVarsKey givenKey)
    {
        if (strDict.ContainsKey(givenKey))
            return strDict[givenKey];

        strDict[givenKey] = string.Empty;
        return string.Empty;
    }

    public RunHistoryEntry[] GetRunEntries()
    {
        if (runEntries == null)
            runEntries = new RunHistoryEntry[3];

        // Clone is shallow, so callers cannot change the slots, but they share the entry objects.
        return (RunHistoryEntry[])runEntries.Clone();
    }

    public LoadoutEntry[] GetLoadouts(int playerID = 0)
    {
        if (p1Loadouts == null)
            p1Loadouts = new LoadoutEntry[6];
        if (p2Loadouts == null)
            p2Loadouts = new LoadoutEntry[6];

        // Resize keeps existing entries and pads with null; a length of 4 becomes 6 with two null
        // slots.
        if (p1Loadouts.Length < 6)
            System.Array.Resize(ref p1Loadouts, 6);
        if (p2Loadouts.Length < 6)
            System.Array.Resize(ref p2Loadouts, 6);

        // Any playerID other than 0, such as 1 or 5, selects the second player, and the array
        // itself is returned, not a copy.
        if (playerID == 0)
            return p1Loadouts;
        else
            return p2Loadouts;
    }

    public void SetValue(GameVarsKey givenKey, bool givenValue)
    {
        boolDict[givenKey] = givenValue;
    }

    public void SetValue(GameVarsKey givenKey, int givenValue)
    {
        intDict[givenKey] = givenValue;
    }

    public void SetValue(GameVarsKey givenKey, string givenValue)
    {
        strDict[givenKey] = givenValue;
    }

    public void SetRunEntry(RunHistoryEntry runHistoryEntry)
    {
        if (runEntries == null)
            runEntries = new RunHistoryEntry[3];

        // The slot is the gameMode as an int, so only values 0 to 2 fit; a larger value throws
        // IndexOutOfRangeException.
        runEntries[(int)runHistoryEntry.gameMode] = runHistoryEntry;
    }

    public void ClearRunEntries()
    {
        if (runEntries == null)
            runEntries = new RunHistoryEntry[3];

        for (int i = 0; i < runEntries.Length; i++)
        {
            runEntries[i] = null;
        }
    }

    public void SetLoadoutEntry(LoadoutEntry newLoadout, int loadoutIndex = 0, int playerID = 0)
    {
        // Called only for its side effect, so that both arrays exist with at least six slots
        // before the write.
        GetLoadouts(playerID);

        if (playerID == 0)
            p1Loadouts[loadoutIndex] = newLoadout;
        else
            p2Loadouts[loadoutIndex] = newLoadout;
    }
}
