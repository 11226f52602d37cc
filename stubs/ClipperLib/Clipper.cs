// Stand-in for the ClipperLib polygon clipping library (Clipper, IntPoint, PolyTree, PolyNode and
// their enums): a thin adapter that hands the work on to the Clipper2 package (Clipper2Lib, MIT).
// Only the members that WallGenerator and PitGenerator call.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
	/// <summary>An integer point of a path (ClipperLib's cInt coordinates are 64-bit).</summary>
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long x, long y)
		{
			X = x;
			Y = y;
		}

		/// <summary>Fractions are cut off towards zero, as ClipperLib's cast does.</summary>
		public IntPoint(double x, double y)
		{
			X = (long)x;
			Y = (long)y;
		}

		public static bool operator ==(IntPoint a, IntPoint b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(IntPoint a, IntPoint b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is IntPoint p && p == this; }
		public override int GetHashCode() { return X.GetHashCode() * 31 + Y.GetHashCode(); }
		public override string ToString() { return "(" + X + "," + Y + ")"; }
	}

	public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
	public enum PolyType { ptSubject, ptClip }
	public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

	/// <summary>A node of a clipping result: an outer contour or a hole, with the contours nested in it.</summary>
	public class PolyNode
	{
		internal List<IntPoint> contour = new List<IntPoint>();
		internal List<PolyNode> childs = new List<PolyNode>();
		internal bool isHole;

		public List<IntPoint> Contour { get { return contour; } }
		public List<PolyNode> Childs { get { return childs; } }
		public bool IsHole { get { return isHole; } }
	}

	/// <summary>The root of a clipping result; its Childs are the outermost contours.</summary>
	public class PolyTree : PolyNode
	{
		internal void Fill(PolyPath64 source, PolyNode into)
		{
			for (int i = 0; i < source.Count; i++)
			{
				PolyPath64 child = source[i];
				PolyNode node = new PolyNode();
				node.isHole = child.IsHole;
				if (child.Polygon != null)
					foreach (Point64 p in child.Polygon)
						node.contour.Add(new IntPoint(p.X, p.Y));
				into.childs.Add(node);
				Fill(child, node);
			}
		}
	}

	/// <summary>Clips closed subject paths against clip paths (ClipperLib's Clipper, run by Clipper2's Clipper64).</summary>
	public class Clipper
	{
		readonly Paths64 subjects = new Paths64();
		readonly Paths64 clips = new Paths64();

		internal static Path64 ToPath64(List<IntPoint> path)
		{
			Path64 result = new Path64(path.Count);
			foreach (IntPoint p in path)
				result.Add(new Point64(p.X, p.Y));
			return result;
		}

		internal static List<List<IntPoint>> ToIntPaths(Paths64 paths)
		{
			List<List<IntPoint>> result = new List<List<IntPoint>>(paths.Count);
			foreach (Path64 path in paths)
			{
				List<IntPoint> ip = new List<IntPoint>(path.Count);
				foreach (Point64 p in path)
					ip.Add(new IntPoint(p.X, p.Y));
				result.Add(ip);
			}
			return result;
		}

		internal static FillRule ToFillRule(PolyFillType fill)
		{
			switch (fill)
			{
				case PolyFillType.pftNonZero: return FillRule.NonZero;
				case PolyFillType.pftPositive: return FillRule.Positive;
				case PolyFillType.pftNegative: return FillRule.Negative;
				default: return FillRule.EvenOdd;
			}
		}

		static Clipper2Lib.ClipType ToClipType(ClipType clipType)
		{
			switch (clipType)
			{
				case ClipType.ctIntersection: return Clipper2Lib.ClipType.Intersection;
				case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
				case ClipType.ctDifference: return Clipper2Lib.ClipType.Difference;
				default: return Clipper2Lib.ClipType.Xor;
			}
		}

		/// <summary>Adds one path; only closed paths are supported here (returns false for an open or degenerate one).</summary>
		public bool AddPath(List<IntPoint> pg, PolyType polyType, bool closed)
		{
			if (!closed || pg == null || pg.Count < 3)
				return false;
			(polyType == PolyType.ptSubject ? subjects : clips).Add(ToPath64(pg));
			return true;
		}

		public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
		{
			bool added = false;
			foreach (List<IntPoint> pg in ppg)
				if (AddPath(pg, polyType, closed))
					added = true;
			return added;
		}

		Clipper64 Build()
		{
			// ClipperLib drops collinear points unless told otherwise; Clipper2 keeps them by default.
			Clipper64 c = new Clipper64();
			c.PreserveCollinear = false;
			if (subjects.Count > 0)
				c.AddSubject(subjects);
			if (clips.Count > 0)
				c.AddClip(clips);
			return c;
		}

		/// <summary>Clipper2 takes a single fill rule; the subject's rule is used for both sets.</summary>
		public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
		{
			polytree.childs.Clear();
			PolyTree64 tree = new PolyTree64();
			bool ok = Build().Execute(ToClipType(clipType), ToFillRule(subjFillType), tree);
			if (ok)
				polytree.Fill(tree, polytree);
			return ok;
		}

		/// <summary>Removes self-intersections and merges overlaps: the union of the polygons under the fill rule.</summary>
		public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType = PolyFillType.pftEvenOdd)
		{
			Paths64 paths = new Paths64(polys.Count);
			foreach (List<IntPoint> p in polys)
				if (p != null && p.Count >= 3)
					paths.Add(ToPath64(p));
			Clipper64 c = new Clipper64();
			c.PreserveCollinear = false;
			c.AddSubject(paths);
			Paths64 result = new Paths64();
			c.Execute(Clipper2Lib.ClipType.Union, ToFillRule(fillType), result);
			return ToIntPaths(result);
		}
	}
}
