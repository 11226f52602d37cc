using System;
using UnityEngine;

[Serializable]
public class TileLayerData {
    public TileLayerData() {
        
        }
    [SerializeField]
	private string _tileSetName;
    public string tileSetName {
		get {
		// An empty name falls back to the level's tile set name, then to the default name.
		if (_tileSetName == null || _tileSetName == string.Empty) { 
			if (Level.tileSetName != null && Level.tileSetName != string.Empty) { return Level.tileSetName; }

			return TileSet.defaultTileSetName; }
		else { return _tileSetName; }
		}
		set {
		_tileSetName = value;
		}
	} // name of TileSet, eg walls, tiles, overlay etc
	
    //if this is 0, then the layer doesn't exist, so doesn't get drawn / have its name stored (to avoid collisions with default tile set name)
    public int tileSetID; // used to store type of tileSet mask and doodads when not in tile editor, serves as an index to mask array
	public bool flipX =false; // flip doodads either X / Y if tileSetName is not empty
	public bool flipY = false;

	public bool hasDoodad = false;
	/// <summary>
	/// True only when nothing is set; the fallback tile set name is not counted.
	/// </summary>
	public bool IsDefault() {
		if (string.IsNullOrEmpty(_tileSetName) && tileSetID == 0 && !flipX && !flipY && !hasDoodad) { return true; }
		return false;
	}
}
