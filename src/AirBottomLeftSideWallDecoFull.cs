/*
 * Adds the one-column, five-row overlay tile grid to the left bottom side-wall, built through the
 * decoTemplate that the base constructor creates.
 */
using UnityEngine;

public class AirBottomLeftSideWallDecoFull : AirBottomLeftSideWallDeco {
	public AirBottomLeftSideWallDecoFull() : base() {
		gridDecoGroups.Add("AirBottomLeftSideWallDecoFull",decoTemplate.Factory(new int[5,1]
		{
			{0},
			{706},
			{738},
			{770},
			{802}
		},"Overlay"));
	}
}
