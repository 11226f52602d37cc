using UnityEngine;

/// <summary>
/// A grid position together with direction flags, such as the neighbours of a tile that passed a
/// group test. position holds the two indices in the order they were given.
/// </summary>
public class Vec2WithDir
{
    public Vector2 position;
    public MapOrdinalDirections directions;

    public Vec2WithDir(int x, int y, MapOrdinalDirections directions)
    {
        position = new Vector2(x, y);
        this.directions = directions;
    }
}
