using System;
using UnityEngine;
using System.Collections.Generic;

public class LayerVertexData {
    public Vector3[] vertices;
    [NonSerialized]
    public HashSet<string> tileSetNames;
    // each subMeshIndices[i] gets passed into setIndices alongside a tris array
    // when re-assigned to Mesh.triangles the mesh has to be dirtied
    	public Dictionary<string, List<int>> subMeshIndices;
    public Dictionary<string, List<int>> subMeshTriangles;
    
    public LayerVertexData() {
        vertices = null;
        tileSetNames = new HashSet<string>();
        subMeshIndices = new Dictionary<string, List<int>>();
        subMeshTriangles = new Dictionary<string, List<int>>();
    }
    public void Clear() {
        vertices = null;
        tileSetNames.Clear();
        subMeshIndices.Clear();
        subMeshTriangles.Clear();
    }
}
