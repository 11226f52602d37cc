using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ClipperLib;
using UnityEngine.Profiling;

public static class WallGenerator
{
	private const int PaddingSize = 4;
	public static int wallHeight = 3;

	public static PhysicsMaterial2D noForcesMaterial;

	/// <summary>
	/// With no parent, the colliders go on a new root named "Walls"; with a child container they go
	/// under a "Colliders" object, which then also gets the static Rigidbody2D.
	/// </summary>
	public static void GenerateWalls(TileGrid tileGrid, Transform parentTrans = null, bool createChildContainer = true)
	{
		GameObject wallHolder;
		if (parentTrans != null)
			wallHolder = parentTrans.gameObject;
		else
		{
			wallHolder = new GameObject();
			wallHolder.name = "Walls";
		}

		//This function creates the wall colliders for the objects that need them
		if (createChildContainer)
		{
			wallHolder = Globals.FindOrCreateGameObject("Colliders", parentTrans);
			parentTrans = wallHolder.transform;
		}

		// The two builders are independent of each other, so their order does not matter.
		GenerateWallColliders(tileGrid, parentTrans);
		GenerateTopWallColliders(tileGrid, parentTrans);

        //Add a rigidbody onto the object so that colliders can collide with these
        if (wallHolder.GetComponent<Rigidbody2D>() == null)
        {
            Rigidbody2D wallBody = wallHolder.AddComponent<Rigidbody2D>();
            wallBody.bodyType = RigidbodyType2D.Static;
            wallBody.simulated = true;
        }
    }

    public static void GenerateWallColliders(TileGrid tileGrid, Transform parentTrans)
    {
        // Both counts must be zero to skip, so a grid with rows but no columns still goes on and
        // the loop builds nothing.
        if (tileGrid == null || tileGrid.RowCount == 0 && tileGrid.ColCount == 0)
        {
            return;
        }
        GameObject wallColliderHolder = Globals.FindOrCreateGameObject("WallColliders", parentTrans);
        wallColliderHolder.tag = "Wall";
        wallColliderHolder.layer = LayerMask.NameToLayer("Wall");
        wallColliderHolder.transform.SetParent(parentTrans);
        //Ok, so this is a bit convoluted, but it does get the job done compltetely, hopefully. Essentially what it does
        //is it takes the world border, pads it a bit, and then converts that into a polygoncollider2D.
        //Next, for each wall object in the mapController, we'll convert the corners of that wall to a polygoncollider2D

        //Next, we get the verticesOutline of each, and use them to create an intBasedPath. Clipper requires int based values
        //for performance reasons. This technically reduces the accuracy of the collider since we're removing the floating point
        //from the vertex details, but we're using a scale of 1, and since none of this ever scales, we don't need to worry about this.

		List<Vector3> verts = new List<Vector3>();
		// All three layers must exist in layerVertexData, or the dictionary lookup throws.
		verts.AddRange(tileGrid.layerVertexData["Floor"].vertices);
		verts.AddRange(tileGrid.layerVertexData["Pit"].vertices);
		verts.AddRange(tileGrid.layerVertexData["Wall"].vertices);

		Vector3[] vertices = verts.ToArray();

		// The border polygon's top edge sits at y = +PaddingSize and its bottom at -RowCount -
		// PaddingSize, because rows run downward into negative y.
		List<List<IntPoint>> borderPolygon = new List<List<IntPoint>>(1);
		borderPolygon.Add(new List<IntPoint>(PaddingSize));

		//pad the bounds a bit
		borderPolygon[0].Add(new IntPoint(-PaddingSize, PaddingSize));
		// Example: a 10x8 grid with padding 4 gives corners (-4,4), (14,4), (14,-12), (-4,-12).
		borderPolygon[0].Add(new IntPoint(tileGrid.ColCount + PaddingSize, PaddingSize));
		borderPolygon[0].Add(new IntPoint(tileGrid.ColCount + PaddingSize, -tileGrid.RowCount - PaddingSize));
		borderPolygon[0].Add(new IntPoint(-PaddingSize, -tileGrid.RowCount - PaddingSize));

		List<List<IntPoint>> wallPolygons = new List<List<IntPoint>>();
		List<IntPoint> polygon = new List<IntPoint>();
		//convert each wall object to an int based polygon
		for (int i = 0; i < vertices.Length; i += 4)
		{
			polygon.Add(new IntPoint(vertices[i].x, vertices[i].y));
			polygon.Add(new IntPoint(vertices[i + 1].x, vertices[i + 1].y));
			// Vertices 3 and 2 are taken in swapped order so the quad's corners run around its
			// edge instead of crossing into a bow-tie.
			polygon.Add(new IntPoint(vertices[i + 3].x, vertices[i + 3].y));
			polygon.Add(new IntPoint(vertices[i + 2].x, vertices[i + 2].y));

			wallPolygons.Add(polygon);
			polygon = new List<IntPoint>();
		}

		// Simplifying first merges overlapping or touching tile quads so the even-odd difference
		// does not treat overlaps as holes.
		wallPolygons = Clipper.SimplifyPolygons(wallPolygons);

		//We then use the clipper library to clip off the wall polygons from the border polygon
		//this leaves us with only the playable area of the world, which we can then use to create a polygon collider
		PolyTree solution = new PolyTree();
		Clipper c = new Clipper();
		c.AddPaths(borderPolygon, PolyType.ptSubject, true);
		c.AddPaths(wallPolygons, PolyType.ptClip, true);
		// Subtracting every tile quad from the padded border leaves the solid ring around the map
		// plus any enclosed regions, and the collider is built from that shape.
		c.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

		List<List<Vector2>> polyPoints = new List<List<Vector2>>();
		GetChildrenPolygonPaths(solution.Childs, polyPoints);

		// Existing colliders are removed first so that running this again replaces them instead of
		// stacking duplicates.
		PolygonCollider2D[] polygonColliders = wallColliderHolder.GetComponents<PolygonCollider2D>();

        foreach (var polygonCollider in polygonColliders)
        {
            GameObject.DestroyImmediate(polygonCollider);
        }

        for (int i = 0; i < polyPoints.Count; i++)
        {
            PolygonCollider2D polygonCollider = wallColliderHolder.AddComponent<PolygonCollider2D>();
            polygonCollider.points = polyPoints[i].ToArray();
			if (noForcesMaterial == null)
				noForcesMaterial = ChaosBundle.Get<PhysicsMaterial2D>("Assets/PhysicsMaterials/NoForces.PhysicsMaterial2D");
			polygonCollider.sharedMaterial = noForcesMaterial;
		}
	}

	/// <summary>
	/// Only wall tiles whose tile above is not a wall, or that sit on row 0, get top-wall shapes.
	/// </summary>
	public static void GenerateTopWallColliders(TileGrid tileGrid, Transform parentTrans = null)
	{
		GameObject wallColliderHolder = Globals.FindOrCreateGameObject("TopWallColliders", parentTrans);
		wallColliderHolder.transform.position = Vector3.zero;
		wallColliderHolder.layer = LayerMask.NameToLayer("Wall");
		wallColliderHolder.tag = "Wall";

		//upper walls
		GameObject upperWallCollider = Globals.FindOrCreateGameObject("UpperWalls", wallColliderHolder.transform);
		upperWallCollider.tag = "UpperWall";
		upperWallCollider.layer = LayerMask.NameToLayer("Wall");
		upperWallCollider.transform.position = Vector3.zero;
		upperWallCollider.transform.SetParent(wallColliderHolder.transform);

		//lower walls
		GameObject lowerWallCollider = Globals.FindOrCreateGameObject("LowerWalls", wallColliderHolder.transform);
		lowerWallCollider.transform.SetParent(wallColliderHolder.transform);
		lowerWallCollider.transform.position = Vector3.zero;
		lowerWallCollider.layer = LayerMask.NameToLayer("LowerWall");

		float length = 1;
		// With length 1 the padding is also 1, so each upper shape is 2 units tall and each lower
		// shape is 1.
		int paddingLength = Mathf.CeilToInt(length);

		List<List<IntPoint>> upperWallPolygons = new List<List<IntPoint>>();
		List<List<IntPoint>> lowerWallPolygons = new List<List<IntPoint>>();
		for (int row = 0; row < tileGrid.RowCount; row++)
		{
			for (int col = 0; col < tileGrid.ColCount; col++)
			{
				if (tileGrid[row, col] != null && tileGrid[row, col].terrain == Tile.TerrainType.Wall)
				{
					if (row == 0 || tileGrid[row - 1, col] == null || tileGrid[row - 1, col].terrain != Tile.TerrainType.Wall)
					{
						List<IntPoint> wallPoly = new List<IntPoint>();

						//upper walls
						wallPoly.Add(new IntPoint(col, -row));
						wallPoly.Add(new IntPoint(col + length, -row));
						wallPoly.Add(new IntPoint(col + length, -row - length - paddingLength));
						wallPoly.Add(new IntPoint(col, -row - length - paddingLength));
						upperWallPolygons.Add(wallPoly);

						//lower walls
						List<IntPoint> lowerWPoly = new List<IntPoint>();
						lowerWPoly.Add(new IntPoint(col, -row));
						lowerWPoly.Add(new IntPoint(col + length, -row));
						lowerWPoly.Add(new IntPoint(col + length, -row - length));
						lowerWPoly.Add(new IntPoint(col, -row - length));
						lowerWallPolygons.Add(lowerWPoly);
					}
				}
			}
		}
		// This searches the children too, so the UpperWalls and LowerWalls colliders are both
		// cleared before they are rebuilt.
		PolygonCollider2D[] polygonColliders = wallColliderHolder.GetComponentsInChildren<PolygonCollider2D>();

		foreach (var polygonCollider in polygonColliders)
		{
			GameObject.DestroyImmediate(polygonCollider);
		}

		upperWallPolygons = Clipper.SimplifyPolygons(upperWallPolygons);
		PolyTree upperSolution = new PolyTree();
		Clipper uC = new Clipper();
		uC.AddPaths(upperWallPolygons, PolyType.ptSubject, true);
		uC.Execute(ClipType.ctUnion, upperSolution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

		lowerWallPolygons = Clipper.SimplifyPolygons(lowerWallPolygons);
		PolyTree lowerSolution = new PolyTree();
		Clipper lC = new Clipper();
		lC.AddPaths(lowerWallPolygons, PolyType.ptSubject, true);
		lC.Execute(ClipType.ctUnion, lowerSolution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);


		List<List<Vector2>> upperPolyPaths = new List<List<Vector2>>();
		List<List<Vector2>> lowerPolyPaths = new List<List<Vector2>>();

		GetChildrenPolygonPaths(upperSolution.Childs, upperPolyPaths);
		GetChildrenPolygonPaths(lowerSolution.Childs, lowerPolyPaths);

		for (int j = 0; j < upperPolyPaths.Count; j++)
		{
			PolygonCollider2D polygonCollider = upperWallCollider.AddComponent<PolygonCollider2D>();
			polygonCollider.points = upperPolyPaths[j].ToArray();
		}

		for (int j = 0; j < lowerPolyPaths.Count; j++)
		{
			PolygonCollider2D polygonCollider = lowerWallCollider.AddComponent<PolygonCollider2D>();
			polygonCollider.points = lowerPolyPaths[j].ToArray();
		}

		// This zeroes x and shifts the lower walls down by 2 units; since the position was set to
		// zero above, it ends at (0, -2).
		lowerWallCollider.transform.position -= new Vector3(lowerWallCollider.transform.position.x, lowerWallCollider.transform.position.y + length * 2, 0);

		// The holder is placed at the parent's position, which moves the upper and lower walls
		// along with it.
		if (wallColliderHolder.transform.parent != null)
			wallColliderHolder.transform.position = wallColliderHolder.transform.parent.transform.position;
	}

    /// <summary>
    /// Outer contours each start a new path, and holes are appended to their parent's path instead
    /// of starting one. The first child always starts a path because the incoming path is null.
    /// </summary>
    public static void GetChildrenPolygonPaths(List<PolyNode> children, List<List<Vector2>> polyPaths, List<Vector2> polyPath = null)
    {
		for (int i = 0; i < children.Count; i++)
        {
			PolyNode tempPolyNode = children[i];
			if (polyPath == null || tempPolyNode.IsHole == false)
			{
				polyPath = new List<Vector2>();
				polyPaths.Add(polyPath);
			}

			Vector2 firstPolyPoint = Vector2.zero;

			for (int j = 0; j < tempPolyNode.Contour.Count; j++)
			{
				Vector2 tempVector2 = new Vector2(tempPolyNode.Contour[j].X,
                tempPolyNode.Contour[j].Y);

				polyPath.Add(tempVector2);

				if (j == 0)
					firstPolyPoint = tempVector2;
			}

			//add in the first vertex to the end of the list to close the shape, as per the requirement of the vertex path
			polyPath.Add(firstPolyPoint);

			//if there are holes in the polygon shape, they'll be added as children
			if (tempPolyNode.Childs.Count > 0)
			{
				GetChildrenPolygonPaths(tempPolyNode.Childs, polyPaths, polyPath);
			}
		}
	}
}
