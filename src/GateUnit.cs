/*
 * Holds gate settings: side flags, a map direction (North by default) and orientation.
 */
using Rewired;
using UnityEngine;

public class GateUnit : MonoBehaviour
{
    public bool leftWallUnit;
    public bool leftKeyUnit;
    public bool rightKeyUnit;
    public MapDirections direction = MapDirections.North;
    public bool horizontal = true;
}
