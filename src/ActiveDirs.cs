/*
 * Bit flags for four compass directions, where each combined member is the sum of its
 * single-direction bits, so NSEW is 8 + 4 + 2 + 1 = 15.
 */
using System;

[Flags] public enum ActiveDirs
{
    None = 0,
    W = 1,
    E = 2,
    EW = 3,
    S = 4,
    SW = 5,
    SE = 6,
    SEW = 7,
    N = 8,
    NW = 9,
    NE = 10,
    NEW = 11,
    NS = 12,
    NSW = 13,
    NSE = 14,
    NSEW = 15
}
