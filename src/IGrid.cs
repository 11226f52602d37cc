/// <summary>
/// A two-dimensional store addressed by (row, col), as tested by GridTest and ITest.
/// </summary>
public interface IGrid<T>
{
    T this[int row, int col] { get; set; }
    int RowCount { get; }
    int ColCount { get; }
    bool InBounds(int row, int col);
}
