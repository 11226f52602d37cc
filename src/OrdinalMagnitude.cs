/*
 * Stores one integer per compass direction, eight in all; each can be set to zero, to one shared
 * value, or separately.
 */
using UnityEngine;

public class OrdinalMagnitude
{
	public static OrdinalMagnitude one = new OrdinalMagnitude(1);
	public static OrdinalMagnitude zero = new OrdinalMagnitude();
	
	public int north;
	public int northEast;
	public int east;
	public int south;
	public int southEast;
	public int southWest;
	public int west;
	public int northWest;
	
	public OrdinalMagnitude() : this(0)
	{
	}
	
	/// <summary>
	/// The chained assignment gives all eight directions the same value; the parameterless
	/// constructor passes 0.
	/// </summary>
	public OrdinalMagnitude(int magnitude)
	{
		north = northEast = east = south = 
			southEast = southWest = west = northWest = magnitude;
	}
	
	public OrdinalMagnitude(int north, int northEast, int east, int south,
			                int southEast, int southWest, int west, int northWest)
	{
		this.north = north;
		this.northEast = northEast;
		this.east = east;
		this.south = south;
		this.southEast = southEast;
		this.southWest = southWest;
		this.west = west;
		this.northWest = northWest;
	}
}
