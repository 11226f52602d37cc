/*
 * Spawns decorations onto a finished tile grid. A shared registry maps tile-set names to decorator
 * instances, and each decorator fills three decoration lists in its constructor, then sorts them
 * by priority. Decorate picks one list from the mode and pass, clears each entry's recorded spawn
 * positions, and scans every cell, letting each decoration roll its chance and check placement
 * before placing. Subclasses override InitDecorations to supply their own decorations. Because the
 * base constructor calls that override before sorting, subclass additions are sorted too.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The decorator class is an algorithm that spawns decorations after the tilegrid is completed.
/// A tile set will use a decorator, which will have its own algorithm (or will use base) to spawn decorations.
/// New decorators will simply inherit the Decorator class and can override its functions.
/// </summary>
public class Decorator
{
    /// <summary>
    /// Used when the mode is not Room and the pass is anything other than 1.
    /// </summary>
    internal List<Decoration> globalDecorations0;
    /// <summary>
    /// Used only when the mode is not Room and the pass equals 1.
    /// </summary>
    internal List<Decoration> globalDecorations1;
    /// <summary>
    /// Used whenever the mode is Room, whatever the pass.
    /// </summary>
    internal List<Decoration> roomDecorations;
    /// <summary>
    /// One set of decorator instances is shared by every caller, so decoration state such as spawn
    /// positions persists between Decorate calls.
    /// </summary>
    private static Dictionary<string, Decorator> _tileSetDecorators;

    public static Dictionary<string, Decorator> TileSetDecorators
    {
        get
        {
            // Built lazily on first access and reused afterwards.
            if (_tileSetDecorators == null)
            {
                _tileSetDecorators = new Dictionary<string, Decorator>();
                // Keys must match the tile-set names passed to DecorateByTileSet exactly.
                _tileSetDecorators["IceTileSet"] = new IceDecorator();
                _tileSetDecorators["EarthTileSet"] = new EarthDecorator();
                _tileSetDecorators["CastleBaseTileSet"] = new CastleBaseDecorator();
                _tileSetDecorators["HomeTileSet"] = new HomeDecorator();
                _tileSetDecorators["FireTileSet"] = new FireDecorator();
                _tileSetDecorators["MuseumTileSet"] = new MuseumDecorator();
                _tileSetDecorators["PlazaTileSet"] = new PlazaDecorator();
                _tileSetDecorators["AirTileSet"] = new AirDecorator();
                _tileSetDecorators["LightningTileSet"] = new LightningDecorator();
                _tileSetDecorators["FinalBossTileSet"] = new FinalBossDecorator();
            }

            return _tileSetDecorators;
        }
    }

    public Decorator()
    {
        globalDecorations0 = new List<Decoration>();
        globalDecorations1 = new List<Decoration>();
        roomDecorations = new List<Decoration>();

        // InitDecorations is virtual, so a subclass override runs here, before the subclass
        // constructor body; overrides cannot rely on anything that body sets.
        InitDecorations();
        // Sorting after InitDecorations means decorations added by subclasses are ordered as well.
        PrioritizeDecorations();
    }

    public virtual void InitDecorations()
    {
        globalDecorations1.Add(new LeftWallEdgeDecoration());
        globalDecorations1.Add(new RightWallEdgeDecoration());
    }

    public void PrioritizeDecorations()
    {
        // OrderByDescending is a stable sort, so decorations with equal priority keep the order in
        // which they were added; higher priority gets first chance at each cell.
        globalDecorations0 = globalDecorations0.OrderByDescending(x => x.priority).ToList();
        globalDecorations1 = globalDecorations1.OrderByDescending(x => x.priority).ToList();
        roomDecorations = roomDecorations.OrderByDescending(x => x.priority).ToList();
    }

    public static void DecorateByTileSet(string tileSetName, TileGrid tileGrid, DecorationMode mode = DecorationMode.Room, Room room = null, int pass = 0)
    {
        // An unregistered name makes the dictionary indexer throw KeyNotFoundException.
        TileSetDecorators[tileSetName].Decorate(tileGrid, mode, room, pass);
    }

    public virtual void Decorate(TileGrid tileGrid, DecorationMode mode = DecorationMode.Room, Room room = null, int pass = 0)
    {
        // For example, mode not Room with pass 0 gives globalDecorations0, pass 1 gives
        // globalDecorations1, and pass 2 falls back to globalDecorations0.
        List<Decoration> list = globalDecorations0;
        if (mode == DecorationMode.Room)
        {
            list = roomDecorations;
        }
        else if (pass == 1)
        {
            list = globalDecorations1;
        }

        // Placed objects go under the room's interactables if a room is given, otherwise under the
        // level container, otherwise parent stays null.
        Transform parent = null;
        if (room != null)
        {
            parent = room.InteractablesTrans;
        }
        else if (Level.levelContainer != null)
        {
            parent = Level.levelContainer.transform;
        }

        // Instances are shared through the registry, so positions from an earlier run would
        // otherwise carry over.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].spawnPositions.Clear();
        }

        for (int i = 0; i < tileGrid.RowCount; i++) // go thru rows
        {
            for (int j = 0; j < tileGrid.ColCount; j++) // go thru each elem in row
            {
                for (int k = 0; k < list.Count; k++)
                {
                    // Because of short-circuiting, Roll runs for every decoration at every cell,
                    // and CanPlace runs only after a successful roll.
                    if (list[k].Roll() && list[k].CanPlace(tileGrid, i, j, parent, room))
                    {
                        list[k].Place(tileGrid, i, j, parent, room);
                    }
                }
            }
        }
    }
}

/// <summary>
/// Decorator for the earth tileset.
/// </summary>
public class EarthDecorator : Decorator
{
    public EarthDecorator()
    {

    }

    public override void InitDecorations()
    {
        // Keeps the base left and right wall-edge decorations in pass 1.
        base.InitDecorations();

        roomDecorations.Add(new DoveDecoration());
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        // The initializer replaces this instance's spawn chance with 0.15 for earth rooms only.
        roomDecorations.Add(new BannerDecoration() { spawnChance = 0.15f });
        roomDecorations.Add(new ShieldAndSwordsDecoration());
        roomDecorations.Add(new TreeDecoration());
        roomDecorations.Add(new PlanterDecoration());
        roomDecorations.Add(new BenchHorDecoration());
        roomDecorations.Add(new BenchVertLeftWallDecoration());
        roomDecorations.Add(new BenchVertRightWallDecoration());
        roomDecorations.Add(new PaintingDecoration());

        globalDecorations0.Add(new OverlayVineDecoration());
        globalDecorations0.Add(new WallPillarDecoration());
        globalDecorations0.Add(new EarthWallArchDeco());
        globalDecorations0.Add(new LeafShootDeco());
        globalDecorations0.Add(new RoseBushDeco());
        globalDecorations0.Add(new LeafyShrubDeco());
        globalDecorations0.Add(new HallwayPitDecoration());

        globalDecorations1.Add(new EarthWallVineDeco());
        globalDecorations1.Add(new EarthArchwayDecoration());
        globalDecorations1.Add(new LeftWallCornerGrassDecoration());
        globalDecorations1.Add(new RightWallCornerGrassDecoration());
        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());
        globalDecorations1.Add(new TallGrassHorDecoration());
        globalDecorations1.Add(new TallGrassVertDecoration());
        globalDecorations1.Add(new Grass1x1Decoration());
        globalDecorations1.Add(new DirtPath2x2Decoration());
        globalDecorations1.Add(new DirtPath1x1Decoration());
        globalDecorations1.Add(new EarthSproutDecoration());
    }
}

/// <summary>
/// Hallway variant for the earth tile set.
/// </summary>
public class EarthHallwayDecorator : HallwayDecorator
{
    public EarthHallwayDecorator()
    {

    }

    /// <summary>
    /// This override does not call base.InitDecorations and adds only room decorations, several of
    /// them with lowered spawn chances such as 0.03 for paintings and 0.02 for banners.
    /// </summary>
    public override void InitDecorations()
    {
        roomDecorations.Add(new EarthHallwayFloorDecoration());
        roomDecorations.Add(new PaintingDecoration() { spawnChance = 0.03f });
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        roomDecorations.Add(new BenchHorDecoration());
        roomDecorations.Add(new BenchVertLeftWallDecoration());
        roomDecorations.Add(new BenchVertRightWallDecoration());
        roomDecorations.Add(new BannerDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new ShieldAndSwordsDecoration());
        roomDecorations.Add(new TallGrassVertDecoration() { spawnChance = 0.4f });
        roomDecorations.Add(new TallGrassHorDecoration() { spawnChance = 0.4f });
    }
}
