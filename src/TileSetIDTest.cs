using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using Chaos;

public class TileSetIDTest : TileGridTest
{
    /// <summary>
    /// The IDs to look for. tileLayerNames limits which layers are searched, and null means every
    /// layer.
    /// </summary>
    int[] tileSetIDs;
    string[] tileLayerNames;

    public TileSetIDTest(int[] tileSetIDs, string[] tileLayerNames = null)
    {
        this.tileSetIDs = tileSetIDs;
        this.tileLayerNames = tileLayerNames;
    }

    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        // Off-grid cells fail before any layer is read.
        if (!tileGrid.IsValidTile(row, col))
            return false;

        Tile t = tileGrid[row, col];
        string[] layerStrings = t.layers.Keys.ToArray();
        // Returns true on the first allowed layer whose tileSetID is in the list. If the layers
        // are empty, none is allowed, or no ID matches, the result is false. A null tileSetIDs
        // would throw at the Contains call.
        for (int i = 0; i < layerStrings.Length; i++)
        {
            if (tileLayerNames != null && !tileLayerNames.Contains(layerStrings[i]))
                continue;

            if (tileSetIDs.Contains(t.layers[layerStrings[i]].tileSetID))
            {
                return true;
            }
        }

        return false;
    }

    public override string ToString()
    {
        // Lists each ID followed by ", ", then " | ", then each layer name. The string keeps
        // trailing separators, and the layer part is empty when the names are null.
        string s = string.Empty;
        foreach (var id in tileSetIDs)
        {
            s += $"{id}, ";
        }
        s += " | ";
        if (tileLayerNames != null)
        {
            foreach (var str in tileLayerNames)
            {
                s += $"{str}, ";
            }
        }

        return $"TileSetIDTest: {s}";
    }
}
