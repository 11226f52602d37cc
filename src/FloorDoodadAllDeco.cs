/// <summary>
/// Registers three floor doodad marking auto-tilers (MarkFloorDoodadAsHasDoodad,
/// MarkFloorDoodad2AsHasDoodad and MarkFloorDoodad3AsHasDoodad) and adds no placement tests of its
/// own. Each sized subclass runs this constructor first, so it keeps the three auto-tilers and only
/// overwrites dimensions. IceGrateDeco builds on it the same way and adds its own prefab and tests.
/// </summary>
public class FloorDoodadAllDeco : Decoration {
	public FloorDoodadAllDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(1, 1, 1, 1);

		// None of the subclasses here touch autoTilers, so each one keeps all three in this order.
		autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
		autoTilers.Add(AutoTiler.MarkFloorDoodad2AsHasDoodad);
		autoTilers.Add(AutoTiler.MarkFloorDoodad3AsHasDoodad);
	}
}

public class FloorDoodadAll1x2Deco : FloorDoodadAllDeco {
	public FloorDoodadAll1x2Deco() {
		dimensions = new GridDimensions(1, 1, 2, 2);
	}
}

public class FloorDoodadAll1x3Deco : FloorDoodadAllDeco {
	public FloorDoodadAll1x3Deco() {
		dimensions = new GridDimensions(1, 1, 3, 3);
	}
}

public class FloorDoodadAll1x6Deco : FloorDoodadAllDeco {
	public FloorDoodadAll1x6Deco() {
		dimensions = new GridDimensions(1, 1, 6, 6);
	}
}

public class FloorDoodadAll2x2Deco : FloorDoodadAllDeco {
	public FloorDoodadAll2x2Deco() {
		dimensions = new GridDimensions(2, 2, 2, 2);
	}
}

public class FloorDoodadAll2x3Deco : FloorDoodadAllDeco {
	public FloorDoodadAll2x3Deco() {
		dimensions = new GridDimensions(2, 2, 3, 3);
	}
}

public class FloorDoodadAll3x1Deco : FloorDoodadAllDeco {
	public FloorDoodadAll3x1Deco() {
		dimensions = new GridDimensions(3, 3, 1, 1);
	}
}

public class FloorDoodadAll3x3Deco : FloorDoodadAllDeco {
	public FloorDoodadAll3x3Deco() {
		dimensions = new GridDimensions(3, 3, 3, 3);
	}
}

public class FloorDoodadAll3x8Deco : FloorDoodadAllDeco {
	public FloorDoodadAll3x8Deco() {
		dimensions = new GridDimensions(3, 3, 8, 8);
	}
}

public class FloorDoodadAll4x4Deco : FloorDoodadAllDeco {
	public FloorDoodadAll4x4Deco() {
		dimensions = new GridDimensions(4, 4, 4, 4);
	}
}

public class FloorDoodadAll4x5Deco : FloorDoodadAllDeco {
	public FloorDoodadAll4x5Deco() {
		dimensions = new GridDimensions(4, 4, 5, 5);
	}
}

/// <summary>
/// The pairs are swapped against FloorDoodadAll4x5Deco, (5, 5, 4, 4) versus (4, 4, 5, 5), so the
/// first number of the class name goes to the first pair.
/// </summary>
public class FloorDoodadAll5x4Deco : FloorDoodadAllDeco {
	public FloorDoodadAll5x4Deco() {
		dimensions = new GridDimensions(5, 5, 4, 4);
	}
}

public class FloorDoodadAll6x6Deco : FloorDoodadAllDeco {
	public FloorDoodadAll6x6Deco() {
		dimensions = new GridDimensions(6, 6, 6, 6);
	}
}
