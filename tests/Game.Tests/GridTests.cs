using Xunit;

// Rules under job 7: placing tiles on the stage grid.
public class GridTests
{
	[Fact]
	public void TileGrid_PaddingShiftsTilesAndBoundsCheckRefusesOutside()
	{
		TileGrid grid = new TileGrid(2, 3);
		Tile floor = new Tile(Tile.TerrainType.Floor);
		grid[1, 2] = floor;
		Assert.Equal(1, grid.ValidTileCount);
		Assert.False(grid.IsValidTile(0, 0)); // empty cell
		Assert.False(grid.IsValidTile(2, 0)); // outside
		Assert.False(grid.IsValidTile(-1, 2));

		TileGrid padded = grid.Padd(1, 0, 0, 2);
		Assert.Equal(3, padded.RowCount);
		Assert.Equal(5, padded.ColCount);
		Assert.Same(floor, padded[2, 4]);
		Assert.Equal(2, floor.row);
		Assert.Equal(4, floor.col);
		Assert.True(padded.IsValidTile(2, 4));
		Assert.False(padded.IsValidTile(1, 2));
	}
}
