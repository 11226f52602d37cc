using System;
using UnityEngine;

/// <summary>
/// A pair of integers, used for (row, col) grid coordinates and (rows, cols) sizes. Compares by
/// value, so it can key a dictionary or be found with List.Contains.
/// </summary>
[Serializable]
public struct IntVec2 : IEquatable<IntVec2>
{
    public int x;
    public int y;

    public static readonly IntVec2 zero = new IntVec2(0, 0);

    public IntVec2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Straight-line distance between the two points.
    /// </summary>
    public static float Distance(IntVec2 a, IntVec2 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    public static IntVec2 operator +(IntVec2 a, IntVec2 b)
    {
        return new IntVec2(a.x + b.x, a.y + b.y);
    }

    public static IntVec2 operator -(IntVec2 a, IntVec2 b)
    {
        return new IntVec2(a.x - b.x, a.y - b.y);
    }

    public static IntVec2 operator *(IntVec2 a, int scale)
    {
        return new IntVec2(a.x * scale, a.y * scale);
    }

    /// <summary>
    /// Each scaled component is rounded to the nearest integer.
    /// </summary>
    public static IntVec2 operator *(IntVec2 a, float scale)
    {
        return new IntVec2(Mathf.RoundToInt(a.x * scale), Mathf.RoundToInt(a.y * scale));
    }

    public static bool operator ==(IntVec2 a, IntVec2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(IntVec2 a, IntVec2 b)
    {
        return !(a == b);
    }

    public bool Equals(IntVec2 other)
    {
        return x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is IntVec2 && Equals((IntVec2)obj);
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
