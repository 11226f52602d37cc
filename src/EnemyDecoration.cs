/*
 * Sets up enemy placement footprints as fixed-size singletons. EnemyDecoration holds the shared
 * rules: a footprint size, floor-terrain and non-obstacle placement tests, and the
 * AutoTiler.MarkAsEnemy auto tiler. The adds, core and survival subclasses each append
 * AdjTileTest.FloorPitSurround1 after those. Each subclass exposes one lazily created instance per
 * size through static properties. Their constructors are private, so outside code gets instances
 * only through those properties.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class EnemyDecoration : Decoration
{
    /// <summary>
    /// The base constructor runs before any subclass body, so subclass tests land after these two
    /// in placementTests. Equal min and max pairs, which every caller here passes, give a fixed
    /// footprint such as 4 rows by 4 columns.
    /// </summary>
    public EnemyDecoration(int minRows, int maxRows, int minCols, int maxCols) : base()
    {
        dimensions = new GridDimensions(minRows, maxRows, minCols, maxCols);
        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(ObstacleTest.IsNotObstacleTest);

        autoTilers.Add(AutoTiler.MarkAsEnemy);
    }
}

public class EnemyAddsDecoration : EnemyDecoration
{
    /// <summary>
    /// These cache fields stay null until the matching property is first read.
    /// </summary>
    static EnemyAddsDecoration adds1x1;
    static EnemyAddsDecoration adds4x4;

    EnemyAddsDecoration(int minRows, int maxRows, int minCols, int maxCols) : base(minRows, maxRows, minCols, maxCols)
    {
        placementTests.Add(AdjTileTest.FloorPitSurround1);
    }

    public static EnemyAddsDecoration Adds1x1
    {
        get
        {
            // The ?? assignment builds the 1x1 instance on the first read and returns that same
            // object on every later read.
            return adds1x1 ?? (adds1x1 = new EnemyAddsDecoration(1, 1, 1, 1));
        }
    }

    public static EnemyAddsDecoration Adds4x4
    {
        get
        {
            return adds4x4 ?? (adds4x4 = new EnemyAddsDecoration(4, 4, 4, 4));
        }
    }
}

public class EnemyCoreDecoration : EnemyDecoration
{
    static EnemyCoreDecoration core4x4;
    static EnemyCoreDecoration core6x6;
    static EnemyCoreDecoration core8x8;

    /// <summary>
    /// The finished test list holds three tests in this order: Floor and IsNotObstacleTest from the
    /// base, then FloorPitSurround1.
    /// </summary>
    EnemyCoreDecoration(int minRows, int maxRows, int minCols, int maxCols) : base(minRows, maxRows, minCols, maxCols)
    {
        placementTests.Add(AdjTileTest.FloorPitSurround1);
    }

    public static EnemyCoreDecoration Core4x4
    {
        get
        {
            return core4x4 ?? (core4x4 = new EnemyCoreDecoration(4, 4, 4, 4));
        }
    }

    public static EnemyCoreDecoration Core6x6
    {
        get
        {
            return core6x6 ?? (core6x6 = new EnemyCoreDecoration(6, 6, 6, 6));
        }
    }

    public static EnemyCoreDecoration Core8x8
    {
        get
        {
            return core8x8 ?? (core8x8 = new EnemyCoreDecoration(8, 8, 8, 8));
        }
    }
}

public class EnemySurvivalDecoration : EnemyDecoration
{
    static EnemySurvivalDecoration enemyPlaceDeco;
    static EnemySurvivalDecoration surv4x4;
    static EnemySurvivalDecoration surv6x6;
    static EnemySurvivalDecoration surv8x8;

    EnemySurvivalDecoration(int minRows, int maxRows, int minCols, int maxCols) : base(minRows, maxRows, minCols, maxCols)
    {
        placementTests.Add(AdjTileTest.FloorPitSurround1);
    }

    public static EnemySurvivalDecoration EnemyPlaceDeco
    {
        get
        {
            // This has the same 1x1 size as Adds1x1, but it is a separate instance of a different
            // class.
            return enemyPlaceDeco ?? (enemyPlaceDeco = new EnemySurvivalDecoration(1, 1, 1, 1));
        }
    }

    public static EnemySurvivalDecoration Surv4x4
    {
        get
        {
            return surv4x4 ?? (surv4x4 = new EnemySurvivalDecoration(4, 4, 4, 4));
        }
    }

    public static EnemySurvivalDecoration Surv6x6
    {
        get
        {
            return surv6x6 ?? (surv6x6 = new EnemySurvivalDecoration(6, 6, 6, 6));
        }
    }

    public static EnemySurvivalDecoration Surv8x8
    {
        get
        {
            return surv8x8 ?? (surv8x8 = new EnemySurvivalDecoration(8, 8, 8, 8));
        }
    }
}
