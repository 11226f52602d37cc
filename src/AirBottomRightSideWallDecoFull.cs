/*
 * Registers the same five-row overlay ID column as the left Full variant, so the right-hand
 * differences all come from the parent constructor.
 */
using UnityEngine;

public class AirBottomRightSideWallDecoFull : AirBottomRightSideWallDeco {
	public AirBottomRightSideWallDecoFull() : base() {
		gridDecoGroups.Add("AirBottomRightSideWallDecoFull",decoTemplate.Factory(new int[5,1]
		{
			{0},
			{706},
			{738},
			{770},
			{802}
		},"Overlay"));
	}
}
