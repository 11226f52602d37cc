// Stand-in for the Unity engine (UnityEngine.Mesh, MeshFilter): plain, no rendering. A mesh keeps its arrays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }

		// All submeshes' triangles in one list; setting it makes the mesh a single submesh.
		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (var t in m_SubMeshes) all.AddRange(t);
				return all.ToArray();
			}
			set
			{
				CheckIndices(value);
				m_SubMeshes.Clear();
				m_SubMeshes.Add(value == null ? new int[0] : (int[])value.Clone());
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
				while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("SetTriangles: submesh index out of range.");
			CheckIndices(triangles);
			m_SubMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
		}

		// Empties the mesh: no vertices, one empty submesh.
		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes.Clear();
			m_SubMeshes.Add(new int[0]);
		}


		/// <summary>
		/// A wrong index count or an index past the vertices throws an ArgumentException here,
		/// whereas Unity logs an error and leaves the triangles unset.
		/// </summary>
		void CheckIndices(int[] tris)
		{
			if (tris == null) return;
			if (tris.Length % 3 != 0) throw new ArgumentException("Mesh: the number of triangle indices must be a multiple of 3.");
			foreach (int i in tris)
				if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Mesh: a triangle index points past the vertices.");
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
