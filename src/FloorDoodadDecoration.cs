/// <summary>
/// Adds a single auto-tiler, MarkFloorDoodadAsHasDoodad, the first of the three that
/// FloorDoodadAllDeco adds. The 1x2, 2x2, 4x4 and 6x6 subclasses keep it through the implicit
/// base() call and only reset dimensions, e.g. the 1x2 subclass becomes (1, 1, 2, 2).
/// </summary>
public class FloorDoodadDecoration : Decoration {
	public FloorDoodadDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(1, 1, 1, 1);
		autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
	}
}

public class FloorDoodad1x2Decoration : FloorDoodadDecoration {
	public FloorDoodad1x2Decoration() {
		dimensions = new GridDimensions(1, 1, 2, 2);
	}
}

public class FloorDoodad2x2Decoration : FloorDoodadDecoration {
	public FloorDoodad2x2Decoration() {
		dimensions = new GridDimensions(2, 2, 2, 2);
	}
}

public class FloorDoodad4x4Decoration : FloorDoodadDecoration {
	public FloorDoodad4x4Decoration() {
		dimensions = new GridDimensions(4, 4, 4, 4);
	}
}

public class FloorDoodad6x6Decoration : FloorDoodadDecoration {
	public FloorDoodad6x6Decoration() {
		dimensions = new GridDimensions(6, 6, 6, 6);
	}
}
