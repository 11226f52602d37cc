using System.IO;
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

/// <summary>
/// Loads one level map from a bundled XML file and builds a Tile grid from its Terrain and
/// Connections layers, read through the MetaDataTileSet.
/// </summary>
public class TMXFile {
	public const string TMXPath = "Assets/";
	public string TMXData;
	public Tile[,] tileMap;
	public readonly string[] ValidLayerNames = { "Terrain", "Connections" };
	public readonly string[] ValidProperties = { "ConnectionType", "TerrainType" };
	public const string TSXPath = "Assets/Data/TileSets/";
	private Dictionary<string, XmlNode> layerDict;
	public Dictionary<string, TileSet> tileSets;

	public TMXFile(string fileName) {
		// set full tmx path
		string tmxPath = fileName;
		// The folder prefix and ".xml" suffix are added only when missing, so "Level1" and
		// "Assets/Level1.xml" resolve to the same asset.
		if(fileName.Contains(TMXPath) == false) {
			tmxPath = TMXPath + fileName;
		}
		if(tmxPath.EndsWith(".xml") == false) {
			tmxPath += ".xml";
		}

		// load file at tmxPath
		TextAsset tmxDataAsset = ChaosBundle.Get<TextAsset>(tmxPath);
		// On a failed load TMXData stays null and tileSets is never created, so ParseData returns
		// false before either is used.
		if(tmxDataAsset == null) {
			Debug.Log("Unable to load TMX file at: " + tmxPath);
			return;
		}
		TMXData = tmxDataAsset.text;
		tileSets = new Dictionary<string, TileSet>();
	}
	public bool ParseData() {
		if(TMXData == null) {
			return false;
		}
		layerDict = new Dictionary<string, XmlNode>();
		XmlDocument xmlReader = new XmlDocument();
		// With no resolver, external entities and DTDs referenced by the map text are not fetched
		// while loading.
		xmlReader.XmlResolver = null;
		xmlReader.Load(new StringReader(TMXData));

		// get top XmlNode and it's child nodes
		XmlNodeList outerNodes = xmlReader.DocumentElement.ChildNodes;

		// iterate over all top nodes and parse tileset and layer data
		foreach(XmlNode outerNode in outerNodes) {
			// Tile sets and layers are only collected in this pass; layers are parsed afterwards,
			// because their IDs depend on the metadata set's firstID.
			switch(outerNode.Name) {
				case "tileset":
					ParseTileSetData(outerNode);
					break;

				case "layer":
					string layerName = outerNode.Attributes["name"].InnerText;
					// Layers with any other name are ignored, and a later layer with the same name
					// replaces an earlier one.
					if(Array.IndexOf(ValidLayerNames, layerName) >= 0) {
						layerDict[layerName] = outerNode;
					}
					break;
			}
		}

		// Parsing a layer indexes layerDict and tileSets["MetaDataTileSet"] directly, so both must
		// be confirmed before any layer is read.
		if(CheckLayersAndTileSets() == false) {
			return false;
		}

		// parse valid layers
		foreach(string layerName in ValidLayerNames) {
			ParseLayer(layerName);
		}

		return true;
	}
	public bool CheckLayersAndTileSets()
	{
		// check types of layers
		if(layerDict.ContainsKey("Terrain") == false || layerDict.ContainsKey("Connections") == false) {
			Debug.Log("Background layer or Connections layer not found in TMX file! Aborting import");
			return false;
		}
		// check types of tilesets
		if(tileSets.ContainsKey("MetaDataTileSet") == false) {
			Debug.Log("MetaDataTileSet not found in TMX file! Aborting import");
			return false;
		}
		// ParseTileSetData stores every non-metadata set under "Background", so a second
		// non-metadata set overwrites the first and the count stays 2.
		if(tileSets.Keys.Count < 2) {
			Debug.Log("Only 1 TileSet found! Must have at least the MetaDataTileSet and a main TileSet to use on the Background layer. Aborting import");
			return false;
		}
		if(tileSets.Keys.Count > 2) {
			Debug.Log("More than 2 TileSets found! Only expecting the MetaDataTileSet and another for the Background layer. Aborting import");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Fills tileMap from one layer's comma-separated ID list, row by row; the first layer parsed
	/// fixes the grid size.
	/// </summary>
	public void ParseLayer(string layerName) {
		// get layer node and access data, width, and height (used for TileMap)
		XmlNode layerNode = layerDict[layerName];
		XmlNode dataNode = layerNode.SelectSingleNode("data");
		int width = int.Parse(layerNode.Attributes["width"].InnerText);
		int height = int.Parse(layerNode.Attributes["height"].InnerText);
		// The grid is allocated only once, so a second layer with a different width or height is
		// read against the first layer's size.
		if(tileMap == null) {
			tileMap = new Tile[height,width];
		}
		// splits the data into valid Terrain IDs (currently separated by commas)
		string[] terrainIDs = dataNode.InnerText.Split(new char[] { ',' });
		int terrainIDIndex = 0;
		// loop through the tileMap and parse in Terrain and Connection information from 
		// Note: the tileMap we're filling is an array in row major format
		for(int i = 0; i < height; i++) {
			string logStr = string.Empty;
			for(int j = 0; j < width; j++) {
				// IDs are read in order, so the data must hold at least width * height entries.
				int tmxID = System.Convert.ToInt32(terrainIDs[terrainIDIndex]);
				// increment id since actual tile id from tiled tmx 
				// is always 1 off
				tmxID += 1;
				switch(layerName)
				{
					case "Terrain":
						// subtrace the id of the metadata layer
						tmxID -= tileSets["MetaDataTileSet"].firstID;
						ParseTerrainLayer(layerNode, i, j, tmxID);
						break;

					case "Connections":
						// subtrace the id of the metadata layer
						tmxID -= tileSets["MetaDataTileSet"].firstID;
						ParseConnectionsLayer(layerNode, i, j, tmxID);
						logStr += tileMap[i,j];
						break;
				}	
				terrainIDIndex++;
			}
		}
	}
	public void ParseTerrainLayer(XmlNode outerNode, int tileMapRow, int tileMapCol, int tileSetID) {
			// A zero or negative ID, or one with no metadata entry, leaves the cell unchanged, so
			// empty cells stay null.
			if(tileSetID <= 0 || tileSets["MetaDataTileSet"].metaData.ContainsKey(tileSetID) == false) {
				return;
			}
			TileSetMetaData metaData = tileSets["MetaDataTileSet"].metaData[tileSetID];
			if(metaData.terrain == Tile.TerrainType.None) {
				return;
			}
			// A cell may already hold a tile, so only its terrain is replaced.
			if(tileMap[tileMapRow, tileMapCol] == null) {
				tileMap[tileMapRow, tileMapCol] = new Tile(tileMapRow, tileMapCol, metaData.terrain);
			}
			tileMap[tileMapRow, tileMapCol].terrain = metaData.terrain;
	}
	public void ParseConnectionsLayer(XmlNode outerNode, int tileMapRow, int tileMapCol, int tileSetID) {
			if(tileSetID <= 0 || tileSets["MetaDataTileSet"].metaData.ContainsKey(tileSetID) == false) {
				return;
			}
			TileSetMetaData metaData = tileSets["MetaDataTileSet"].metaData[tileSetID];
			if(metaData.connection == Tile.ConnectionType.None) {
				return;
			}
			// A connection on a cell with no terrain still creates a tile, using the terrain from
			// the connection's own metadata.
			if(tileMap[tileMapRow, tileMapCol] == null) {
				Debug.Log("Warning: Connection detected on a tile without previously defined terrain");

				tileMap[tileMapRow, tileMapCol] = new Tile(tileMapRow, tileMapCol, metaData.terrain);
			}

			tileMap[tileMapRow, tileMapCol].connection = metaData.connection;
	}
	public void ParseTileSetData(XmlNode outerNode) {
		string tileSetName = string.Empty;
		// firstgid is required; without it this line throws before any tile set is recorded.
		int tileSetFirstId = 1;
		tileSetFirstId = int.Parse(outerNode.Attributes["firstgid"].InnerText);

		// if there is no source file, this is an embedded tile set
		// so grab the name and set it
		XmlAttribute tileSetName_xml = outerNode.Attributes["name"];
		if(tileSetName_xml != null) {
			tileSetName = tileSetName_xml.InnerText;
		}
		// if there is a source declared load it and parse it instead
		else {
			XmlAttribute tileSetPath_xml = outerNode.Attributes["source"];
			string tileSetPath = tileSetPath_xml.InnerText;
			// Only the file name of the source path is kept, and it is loaded from TSXPath,
			// whatever folder the map refers to.
			tileSetPath = tileSetPath.Substring(tileSetPath.LastIndexOf("/") + 1);

			// load file at tilesetPath
			string tileSetData = ChaosBundle.Get<TextAsset>(TSXPath + tileSetPath).text;
			XmlDocument tileSetReader = new XmlDocument();
			tileSetReader.XmlResolver = null;
			tileSetReader.Load(new StringReader(tileSetData));
			outerNode = tileSetReader.SelectSingleNode("tileset");
			tileSetName = outerNode.Attributes["name"].InnerText;
		}
		// The image size from the map is only compared with the loaded tile set, and a mismatch is
		// logged but not rejected.
		TileSet tileSet = TileSet.Factory(tileSetName);
		// the image node defines the material and dimensions of the spritesheet
		// since we are using a one layer tile set tmx format the tile set will always only be one layer
		// so we can assume there is only a single <image> node declared
		XmlNode imageData = outerNode.SelectSingleNode("image");

		tileSet.firstID = tileSetFirstId;
		int width = int.Parse(imageData.Attributes["width"].InnerText);
		int height = int.Parse(imageData.Attributes["height"].InnerText);
		if(tileSet.imageWidth != width || tileSet.imageHeight != height) {
			Debug.Log("Warning: TileSet image width and height from TMX file does not match with loaded material resourse\nResource: " + tileSetName + " (" + tileSet.imageWidth + "x" + tileSet.imageHeight + "\nTMX Image: " + tileSetName + " (" + width + "x" + height);
		}
		ParseTileProperties(outerNode, tileSet);
		// Any set not named MetaDataTileSet is stored under the fixed key "Background".
		if(tileSetName == "MetaDataTileSet") {
			tileSets[tileSetName] = tileSet;
		}
		else {
			tileSets["Background"] = tileSet;
		}
	}
	public void ParseTileProperties(XmlNode outerNode, TileSet tileSet) {
		// find and parse the <tile> nodes in the tmx file
		foreach(XmlNode subNode in outerNode.ChildNodes) {
			if(subNode.Name == "tile") {
				int tileID = 0;
				// Tile ids are stored one higher than in the file, matching the +1 applied to
				// layer IDs in ParseLayer.
				if(int.TryParse(subNode.Attributes["id"].InnerText, out tileID)) {
					tileID += 1;
					// now find the <properties> node within the <tile> node
					XmlNode inner = subNode.SelectSingleNode("properties");
					if(inner == null) {
						continue;
					}
					foreach(XmlNode property in inner) {
						string tileProperty = property.Attributes["name"].InnerText;
						if(Array.IndexOf(ValidProperties, tileProperty) < 0) {
							continue;
						}
						// An entry is created on the first valid property, with both types None,
						// so a tile with only one property keeps None for the other.
						if(!tileSet.metaData.ContainsKey(tileID)) {
							tileSet.metaData[tileID] = new TileSetMetaData(
								tileID,
								Tile.TerrainType.None,
								Tile.ConnectionType.None
							);
						}
						// handle each of our specified properties accordingly
						switch(tileProperty) {
							case "ConnectionType":
								// The value must match a ConnectionType name exactly; otherwise
								// Enum.Parse throws and the whole import fails.
								tileSet.metaData[tileID].connection = (Tile.ConnectionType)Enum.Parse(typeof(Tile.ConnectionType), property.Attributes["value"].InnerText);
								break;

							case "TerrainType":
								tileSet.metaData[tileID].terrain = (Tile.TerrainType)Enum.Parse(typeof(Tile.TerrainType), property.Attributes["value"].InnerText);
								break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the parsed grid, or null when loading or validation fails.
	/// </summary>
	public static Tile[,] GetTileMap(string tmxFilePath) {
		TMXFile tmxFile = new TMXFile(tmxFilePath);
		if(tmxFile.ParseData() == true) {
			tmxFile.tileMap = tmxFile.tileMap;
			return tmxFile.tileMap;
		}
		else {
			return null;
		}
	}
}
