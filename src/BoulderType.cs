/// <summary>
/// Boulder shape variants, numbered in declaration order with Default at zero.
/// </summary>
public enum BoulderType { Default, FistRight, FistUp, FistDown, Cube, Dodecahedron, FistLeft }
