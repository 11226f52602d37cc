/*
 * Defines four floor snow variants on the FloorDoodad layer, each one or two cells tall. It
 * requires floor with no floor doodad, and the left and right subclasses add the wall-side test.
 */
using UnityEngine;

public class SideFloorSnowDecorationBase : Decoration
{
	public SideFloorSnowDecorationBase() : base()
	{
        TileSetIDGridDecoTemplate template = new TileSetIDGridDecoTemplate("FloorDoodad", "IceTileSet");
		this.gridDecoGroups.Add("SideFloorSnow0", template.Factory(new int[,] {
			{ 777 } }));
		// The trailing comma inside the braces leaves this grid at a single row.
		this.gridDecoGroups.Add("SideFloorSnow1", template.Factory(new int[,] {
			{ 681 }, }));
		this.gridDecoGroups.Add("SideFloorSnow2", template.Factory(new int[,] {
			{ 617 }, { 649 } }));
		this.gridDecoGroups.Add("SideFloorSnow3", template.Factory(new int[,] {
			{ 713 }, { 745 } }));

        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
	}
}
