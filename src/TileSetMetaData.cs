/// <summary>
/// Plain record pairing a tile set ID with a terrain and a connection type, both None when omitted.
/// </summary>
public class TileSetMetaData {
	public int tileSetID;
	public Tile.ConnectionType connection;
	public Tile.TerrainType terrain;

	public TileSetMetaData(int newTileSetID, Tile.TerrainType newTerrain = Tile.TerrainType.None, Tile.ConnectionType newConnection = Tile.ConnectionType.None) {
		tileSetID = newTileSetID;
		connection = newConnection;
		terrain = newTerrain;
	}
}
