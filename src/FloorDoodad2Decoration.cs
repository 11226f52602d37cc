/// <summary>
/// Adds only AutoTiler.MarkFloorDoodad2AsHasDoodad to a 1x1 decoration; the 2x2 and 4x4 subclasses
/// inherit it through the implicit base() call and replace just dimensions.
/// </summary>
public class FloorDoodad2Decoration : Decoration {
	public FloorDoodad2Decoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(1, 1, 1, 1);

		autoTilers.Add(AutoTiler.MarkFloorDoodad2AsHasDoodad);
	}
}

public class FloorDoodad2_2x2Decoration : FloorDoodad2Decoration {
	public FloorDoodad2_2x2Decoration() {
		dimensions = new GridDimensions(2, 2, 2, 2);
	}
}

public class FloorDoodad2_4x4Decoration : FloorDoodad2Decoration {
	public FloorDoodad2_4x4Decoration() {
		dimensions = new GridDimensions(4, 4, 4, 4);
	}
}
