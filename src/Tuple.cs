using System;
 
// Creates a new Tuple type to store two objects in the same point
public class Tuple<T1, T2>
{
    /// <summary>
    /// This is a mutable pair; First and Second can be reassigned after construction.
    /// </summary>
    public Tuple(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }

    public T1 First { get; set; }
    public T2 Second { get; set; }
}
