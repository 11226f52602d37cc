/*
 * Adds to the inherited leaf shoot rules a WallNorth adjacency test applied with conditionalRow 0.
 */
using UnityEngine;

public class LeafShootHorDeco : LeafShootDeco
{
    public LeafShootHorDeco() : base()
    {
        placementTests.Add(new AdjTileTest(AdjTileTest.WallNorth) { conditionalRow = 0 });
    }
}
