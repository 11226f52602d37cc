/// <summary>
/// Runs one AutoTiler for the "Floor" layer name, built from the ID list {1024}. Each sized
/// subclass first runs this constructor through the implicit base() call, so it keeps that
/// auto-tiler and then only overwrites dimensions, e.g. FloorClear2x3Deco ends at (2, 2, 3, 3).
/// </summary>
public class FloorClearDeco : Decoration {
	public FloorClearDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(1, 1, 1, 1);

		autoTilers.Add(new AutoTiler(new int[] { 1024 }, null, null, false, false, null, "Floor", false, string.Empty, false, false, 1f, 1f, null));
	}
}

public class FloorClear2x2Deco : FloorClearDeco {
	public FloorClear2x2Deco() {
		dimensions = new GridDimensions(2, 2, 2, 2);
	}
}

public class FloorClear2x3Deco : FloorClearDeco {
	public FloorClear2x3Deco() {
		dimensions = new GridDimensions(2, 2, 3, 3);
	}
}

public class FloorClear4x4Deco : FloorClearDeco {
	public FloorClear4x4Deco() {
		dimensions = new GridDimensions(4, 4, 4, 4);
	}
}

public class FloorClear4x5Deco : FloorClearDeco {
	public FloorClear4x5Deco() {
		dimensions = new GridDimensions(4, 4, 5, 5);
	}
}
