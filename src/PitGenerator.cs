/*
 * Rebuilds the pit colliders for a TileGrid from its Pit tiles. One square per pit tile is merged
 * by Clipper into polygons, which become the paths of a single trigger PolygonCollider2D on a
 * PitColliders object under a Colliders root. That object is then cloned as a non-trigger child on
 * its own layer. Running it again replaces the earlier collider and clone instead of adding to
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;
using ClipperLib;

using ListExtension = Chaos.ListExtensions.ListExtension;
using TransformExtension = Chaos.TransformExtensions.TransformExtension;
using Path = System.Collections.Generic.List<ClipperLib.IntPoint>;
using Paths = System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>;

public static class PitGenerator
{
	public static void GeneratePits(TileGrid tileGrid, Transform parentTrans = null)
	{
		GameObject root = Globals.FindOrCreateGameObject("Colliders", parentTrans);
		parentTrans = root.transform;

		GameObject pitColliders = Globals.FindOrCreateGameObject("PitColliders", parentTrans);
		if (parentTrans != null)
		{
			pitColliders.transform.position = parentTrans.position;
			pitColliders.transform.SetParent(parentTrans);
		}
		pitColliders.tag = "BottomlessPit";
		pitColliders.layer = LayerMask.NameToLayer("Pit");
		pitColliders.transform.position = new Vector3(pitColliders.transform.position.x, pitColliders.transform.position.y, 2);
		// DestroyImmediate removes the old Collider2D components at once, so only the freshly
		// added polygon collider stays on this object.
		Collider2D[] colliders = pitColliders.GetComponents<Collider2D>();
		foreach (Collider2D collider in colliders)
		{
			MonoBehaviour.DestroyImmediate(collider);
		}
		PolygonCollider2D pitCollider2D = pitColliders.AddComponent<PolygonCollider2D>();
		pitCollider2D.isTrigger = true;

		// Update pit colliders
		Paths tilePaths = new Paths();
		for (int rowIndex = 0; rowIndex < tileGrid.RowCount; rowIndex++)
		{
			for (int colIndex = 0; colIndex < tileGrid.ColCount; colIndex++)
			{
				Tile colTile = tileGrid[rowIndex, colIndex];

				if (colTile == null || colTile.terrain != Tile.TerrainType.Pit)
				{
					continue;
				}
				Path path = new Path();
				path.Add(new IntPoint(colTile.vertices[0].x, colTile.vertices[0].y));
				path.Add(new IntPoint(colTile.vertices[1].x, colTile.vertices[1].y));
				path.Add(new IntPoint(colTile.vertices[3].x, colTile.vertices[3].y));
				path.Add(new IntPoint(colTile.vertices[2].x, colTile.vertices[2].y));

				tilePaths.Add(path);
			}
		}

		// SimplifyPolygons with even-odd filling merges touching tile squares into combined
		// outlines, so the collider holds one path per merged region instead of one per tile.
		tilePaths = Clipper.SimplifyPolygons(tilePaths, PolyFillType.pftEvenOdd);
		List<List<Vector2>> simpTilePaths = new List<List<Vector2>>();
		foreach (Path polyPath in tilePaths)
		{
			List<Vector2> pPath = new List<Vector2>();
			for (int iv = 0; iv < polyPath.Count; iv++)
			{
				Vector2 vert = new Vector2(polyPath[iv].X, polyPath[iv].Y);
				pPath.Add(vert);
			}
			simpTilePaths.Add(pPath);
		}

		// pathCount is set before SetPath so that every index up to Count - 1 exists.
		pitCollider2D.pathCount = simpTilePaths.Count;
		for (int pcIndex = 0; pcIndex < simpTilePaths.Count; pcIndex++)
		{
			pitCollider2D.SetPath(pcIndex, simpTilePaths[pcIndex].ToArray());
		}

		// Clone the colliders into the preventFallPit layer
		TransformExtension.DestroyChildren(pitColliders.transform, true, string.Empty);

		GameObject preventFallPitColliders = Object.Instantiate(pitColliders, pitColliders.transform.position, Quaternion.identity);
		preventFallPitColliders.transform.SetParent(pitColliders.transform);
		preventFallPitColliders.transform.localPosition = Vector3.zero;
		preventFallPitColliders.transform.name = "PreventFallPitCollider";
		preventFallPitColliders.layer = LayerMask.NameToLayer("PreventFallPitCollider");
		Collider2D[] preventColliders = preventFallPitColliders.GetComponents<Collider2D>();
		// The clone keeps the same paths but as solid colliders, since only isTrigger is changed.
		foreach (Collider2D col in preventColliders)
		{
			col.isTrigger = false;
		}
	}
}
