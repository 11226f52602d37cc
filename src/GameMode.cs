/*
 * Game run modes as a plain enum numbered from zero in declaration order.
 */
using UnityEngine;

public enum GameMode { Standard, Speed, Endless }
