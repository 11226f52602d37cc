/// <summary>
/// Eight-way bit flags for grid neighbours. The four cardinal bits match MapDirections
/// (W=1, E=2, S=4, N=8) so that clearing the diagonals and casting gives a MapDirections value;
/// the diagonals follow clockwise from NorthEast. Everything = 255 is the OR of all eight.
/// </summary>
[System.Flags]
public enum MapOrdinalDirections
{
    None = 0,
    West = 1,
    East = 2,
    South = 4,
    North = 8,
    NorthEast = 16,
    SouthEast = 32,
    SouthWest = 64,
    NorthWest = 128,
    Everything = 255
}
