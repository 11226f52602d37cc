/*
 * Declares the RailingGenerator class, which has no members or behaviour.
 */
using UnityEngine;
using Chaos.TileMapExtensions;
using Random = UnityEngine.Random;

public class RailingGenerator 
{
}
