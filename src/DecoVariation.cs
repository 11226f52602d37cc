/*
 * Data holder: a name, a grid of tile set IDs, its dimensions and auto-tilers.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml.Serialization;

public class DecoVariation
{
    public string name;
    public int[,] tileSetIDs;

    public GridDimensions dimensions;

    public List<AutoTiler> autoTilers;
}
