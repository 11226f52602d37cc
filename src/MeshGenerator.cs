using System;
using UnityEngine;
using System.Collections.Generic;
using Chaos.ArrayExtensions;

/// <summary>
/// Builds tile-grid meshes, with one child object per tile layer and one submesh and material per
/// tile set used in that layer.
/// </summary>
public static class MeshGenerator
{
    // generates one mesh for each tile set that uses tiles in the same tileLayer
        // why are tileSets relevant?
            // each mesh uses unity materials to load tiles, and each material has 1 tile sprite sheet
            // as one tileGrid can use multiple tile sets, we must iterate over all of them to build our meshes
    public static void GenerateMeshes(TileGrid tileGrid, Transform parentTrans = null,
        string forceTileSet = "", bool createChildContainer = true)
    {
        // Without parentTrans the "Meshes" container below is made as a root object.
        GameObject meshContainerObj = parentTrans?.gameObject;
        if (createChildContainer)
        {
            meshContainerObj = Globals.FindOrCreateGameObject("Meshes", parentTrans);
            // Later layer objects go under the "Meshes" container, not directly under the caller's
            // transform.
            parentTrans = meshContainerObj.transform;
        }

        List<GameObject> layerGameObjects = new List<GameObject>();

        for (int i = 0; i < Tile.tileLayerNames.Length; i++)
        {
            Tuple<MeshFilter, MeshRenderer> container = CreateLayerMeshObj(Tile.tileLayerNames[i], parentTrans);
            Tuple<Mesh, Material[]> meshData = CreateLayerMesh(tileGrid, Tile.tileLayerNames[i], forceTileSet);

            container.First.sharedMesh = meshData.First;
            container.Second.materials = meshData.Second;
            layerGameObjects.Add(container.Second.gameObject);
        }

        // Batching is done after every layer is built. A layer mesh changed later will not update
        // the combined batch.
        StaticBatchingUtility.Combine(layerGameObjects.ToArray(), parentTrans.gameObject);
    }

	/// <summary>
	/// Vertices come precomputed from layerVertexData as 4 per tile. UVs and colors must list the
	/// tiles in the same row-major order, skipping the same tiles, or they fall out of step.
	/// </summary>
	public static Tuple<Mesh, Material[]> CreateLayerMesh(TileGrid tileGrid, string tileLayerName, string forceTileSet = "")
    {  
		Mesh mesh = new Mesh();
        Dictionary<string, List<int>> subMeshTriangles = new Dictionary<string, List<int>>();

		mesh.vertices = tileGrid.layerVertexData[tileLayerName].vertices;
		// This sets a full triangle list before the submesh count is set. The per-tile-set lists
		// from SetTriangles then replace it.
		mesh.triangles = InitTriangles(mesh.vertices.Length / 4);
		mesh.normals = InitNormals(mesh.vertices.Length);
		mesh.uv = InitUVs(tileGrid, tileLayerName, forceTileSet);
        mesh.colors = InitColors(mesh.vertices.Length, tileGrid, tileLayerName);
		
        InitSubMeshTriangles(tileGrid.layerVertexData[tileLayerName].subMeshIndices, subMeshTriangles);

        // load in triangle indices array for each tileset
        // the indices are the indices (or vertex ids) of connected vertices that form one triangle.
        // there must be 6 vertices for each vertex quad, and they are normally put in the vertices array 
        // with some regular pattern that we can exploit for our loops.

        List<Material> materials = new List<Material>();
		// Submesh i uses materials[i], so triangles and materials are added in the same loop and
		// the same tileSetNames order. Every name must be a key in subMeshIndices, or the lookup
		// throws.
		mesh.subMeshCount = tileGrid.layerVertexData[tileLayerName].tileSetNames.Count;
		int subMeshIndexer = 0;
		foreach (string name in tileGrid.layerVertexData[tileLayerName].tileSetNames)
        {
			mesh.SetTriangles(subMeshTriangles[name].ToArray(), subMeshIndexer);
            materials.Add(TileSet.GetTileSet(name).material);
			subMeshIndexer++;
		}

        return new Tuple<Mesh, Material[]>(mesh, materials.ToArray());
    }

    public static Tuple<MeshFilter, MeshRenderer> CreateLayerMeshObj(string tileLayerName, Transform parentTrans)
    {
        GameObject meshObj = Globals.FindOrCreateGameObject(tileLayerName, parentTrans);

        MeshFilter filter = meshObj.GetComponent<MeshFilter>();
        if (filter == null)
        {
            filter = meshObj.AddComponent<MeshFilter>();
        }

        if (filter.sharedMesh != null)
        {
            // Clearing the old shared mesh drops its data when the layer is rebuilt on an object
            // that already exists.
            filter.sharedMesh.Clear();
        }

        MeshRenderer meshRenderer = meshObj.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            meshRenderer = meshObj.AddComponent<MeshRenderer>();
        }

        switch (tileLayerName)
        {
            case "Floor":
                meshRenderer.sortingLayerName = "Default";
                break;
            case "Pit":
                meshRenderer.sortingLayerName = "SubFloor";

                // Only the Pit layer moves to the "Pit" physics layer; the others keep the
                // object's current layer.
                meshRenderer.gameObject.layer = LayerMask.NameToLayer("Pit");
                break;
            case "Debug":
                meshRenderer.sortingLayerName = "UI";
                break;
            default:
                // Layers other than these three need a sorting layer with exactly the same name.
                meshRenderer.sortingLayerName = tileLayerName;
                break;
        }

        return new Tuple<MeshFilter, MeshRenderer>(filter, meshRenderer);
    }
    
	/// <summary>
	/// Each quad is 4 vertices and 2 triangles. With indexOffset 8 the result is {8,9,10,10,9,11}.
	/// </summary>
	public static int[] InitTriangles(int tileCount, int indexOffset = 0)
    {
		int[] subMeshTriangles = new int[tileCount * 3 * 2];

		int curVert = indexOffset;
		for (int i = 0; i < tileCount; i++)
		{
			subMeshTriangles[i*6] = curVert;
			subMeshTriangles[i*6 + 1] = curVert + 1;
			subMeshTriangles[i*6 + 2] = curVert + 2;
			subMeshTriangles[i*6 + 3] = curVert + 2;
			subMeshTriangles[i*6 + 4] = curVert + 1;
			subMeshTriangles[i*6 + 5] = curVert + 3;

			curVert += 4;
		}

        return subMeshTriangles;
    }

    /// <summary>
    /// Each stored index is a tile's first vertex, so every entry adds 6 triangle indices to its
    /// tile set's list.
    /// </summary>
    public static void InitSubMeshTriangles(Dictionary<string, List<int>> subMeshIndices,
                                            Dictionary<string, List<int>> subMeshTriangles)
    {
        foreach (KeyValuePair<string, List<int>> kvp in subMeshIndices)
		{
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                if (!subMeshTriangles.ContainsKey(kvp.Key))
                {
                    subMeshTriangles[kvp.Key] = new List<int>();
                }

                subMeshTriangles[kvp.Key].AddRange(InitTriangles(1, kvp.Value[i]));
            }
		}
    }
    
	// The order of the triangle vertices does not dictate the mapping of the sprite atlas.
	public static Vector2[] InitUVs(TileGrid tileGrid, string tileLayerName, string forceTileSet = "")
    {
        List<Vector2> uvs = new List<Vector2>();

        for (int row = 0; row < tileGrid.RowCount; row++)
		{
			for (int col = 0; col < tileGrid.ColCount; col++)
			{
				if (TileGrid.SkipTile(tileGrid[row,col], tileLayerName))
				{
					continue;
				}

				Tile tile = tileGrid[row,col];
                TileSet layerTileSet;
                if (forceTileSet != string.Empty)
                {
                    layerTileSet = TileSet.GetTileSet(forceTileSet);
                }
                else
                {
                    layerTileSet = TileSet.GetTileSet(tile.layers[tileLayerName].tileSetName);
                }

                Vector2 tilePosition = layerTileSet.GetTilePositionInGrid(tile, tileLayerName, row, col, tileGrid);
                Vector2[] uv = layerTileSet.GetUVFromTilePosition(tilePosition);
                
                // flipX swaps the vertex pairs (0,1) and (2,3). flipY swaps within each pair.
                // Applying both swaps all four.
                if (tile.layers[tileLayerName].flipX)
                {
                    uv = new Vector2[] {uv[2], uv[3], uv[0], uv[1]};
                }
                
                if (tile.layers[tileLayerName].flipY)
                {
                    uv = new Vector2[] {uv[1], uv[0], uv[3], uv[2]};
                }
                
                uvs.AddRange(uv);
			}
		}

		return uvs.ToArray();
    }

	// these are actually only needed for lighting, and even using Sprites/Default materials for all meshes/tile sets will be able to show relevant lighting.
    public static Vector3[] InitNormals(int vertexCount)
    {
        Vector3[] normals = new Vector3[vertexCount];
		for (int i = 0; i < vertexCount; i++)
		{
			// normals point towards viewer, ie negative z, so the quad is visible through the camera.
			normals[i] = Vector3.back;
		}

        return normals;
    }

	public static Color[] InitColors(int vertexCount, TileGrid tileGrid, string tileLayerName)
	{
		Color[] colors = new Color[vertexCount];
		for (int i = 0; i < vertexCount; i++)
		{
			colors[i] = new Color(1f, 1f, 1f);
		}

        // Only the Overlay layer gets per-vertex tinting; the other layers stay opaque white.
        if (tileLayerName != "Overlay")
        {
            return colors;
        }

        int curTile = 0;
        Color topColor = new Color(1f, 1f, 1f, 0.66f);
        
        for (int row = 0; row < tileGrid.RowCount; row++)
        {
            for (int col = 0; col < tileGrid.ColCount; col++)
            {
                Tile tile = tileGrid[row, col];

                if (TileGrid.SkipTile(tile, tileLayerName))
                {
                    continue;
                }

                // Counting only the tiles that are not skipped keeps curTile in step with the
                // order in which vertices were laid out.
                curTile++;

                if (tile.overlay == Tile.OverlayType.BottomWall || tile.overlay == Tile.OverlayType.TopLeftWall
                        || tile.overlay == Tile.OverlayType.TopRightWall)
                {
                    // Vertices 0 and 2 of the quad get alpha 0.66 and vertices 1 and 3 stay
                    // opaque, which gives a gradient across the wall overlay.
                    int curIdx = (curTile-1)*4;
                    colors[curIdx+2] = topColor;
                    colors[curIdx] = topColor;
                    colors[curIdx+3] = Color.white;
                    colors[curIdx+1] = Color.white;
                }
            }
        }

		return colors;
    }
}
