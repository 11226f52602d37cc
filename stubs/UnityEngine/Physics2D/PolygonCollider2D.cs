// Stand-in for the Unity engine (UnityEngine.PolygonCollider2D): one or more closed paths of local points;
// a point is inside when it is inside an odd number of paths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		// A new polygon collider starts as a square of side 1 around its centre. The arrays are replaced, never
		// changed in place, so copies made by Instantiate do not share later edits.
		private Vector2[][] m_Paths =
		{
			new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
		};

		/// <summary>The points of the first path; setting them leaves a single path.</summary>
		public Vector2[] points
		{
			get { return m_Paths.Length > 0 ? (Vector2[])m_Paths[0].Clone() : new Vector2[0]; }
			set { m_Paths = new Vector2[][] { value == null ? new Vector2[0] : (Vector2[])value.Clone() }; }
		}

		/// <summary>How many paths the collider has; new paths start empty, extra ones are dropped.</summary>
		public int pathCount
		{
			get { return m_Paths.Length; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value");
				Vector2[][] paths = new Vector2[value][];
				for (int i = 0; i < value; i++) paths[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0];
				m_Paths = paths;
			}
		}

		public void SetPath(int index, Vector2[] points)
		{
			if (index < 0 || index >= m_Paths.Length) throw new ArgumentOutOfRangeException("index");
			Vector2[][] paths = (Vector2[][])m_Paths.Clone();
			paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
			m_Paths = paths;
		}

		internal override Shape2D WorldShape()
		{
			Vector2 o = offset;
			List<Vector2[]> loops = new List<Vector2[]>(m_Paths.Length);
			foreach (Vector2[] path in m_Paths)
			{
				if (path.Length < 3) continue;
				Vector2[] world = new Vector2[path.Length];
				for (int i = 0; i < path.Length; i++) world[i] = ToWorld(path[i] + o);
				loops.Add(world);
			}
			return Shape2D.Polygon(loops);
		}
	}
}
