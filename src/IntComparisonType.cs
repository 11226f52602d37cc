/// <summary>
/// Selects which integer comparison to perform, from equality through the four ordering checks.
/// </summary>
public enum IntComparisonType
{
    Equals,
    GreaterThan,
    LessThan,
    NotEquals,
    GreaterThanEquals,
    LessThanEquals
}
