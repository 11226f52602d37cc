/*
 * Maps tile set names to hallway decorators and supplies the default hallway decoration list.
 * DecorateByTileSet looks up the decorator for a tile set and hands it a list of section and room
 * pairs. Each pair is then decorated in room mode through the inherited Decorate overload.
 * Subclasses change the defaults by overriding InitDecorations, with or without calling this base
 * version.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class HallwayDecorator : Decorator {
    /// <summary>
    /// Built once, on the first access of TileSetHallwayDecorators, and reused afterwards, so each
    /// decorator instance is shared by every later call.
    /// </summary>
    private static Dictionary<string, HallwayDecorator> _tileSetHallwayDecorators = null;

    public HallwayDecorator () {

    }

    public static Dictionary<string,HallwayDecorator> TileSetHallwayDecorators {
        get {
            if ( _tileSetHallwayDecorators == null ) {
                _tileSetHallwayDecorators = new Dictionary<string,HallwayDecorator>();
                // One plain HallwayDecorator instance serves the castle base, home, museum and
                // plaza tile sets, so all four share its state.
                HallwayDecorator hallwayDecorator = new HallwayDecorator();

                _tileSetHallwayDecorators["IceTileSet"] = new IceHallwayDecorator();
                _tileSetHallwayDecorators["EarthTileSet"] = new EarthHallwayDecorator();
                _tileSetHallwayDecorators["CastleBaseTileSet"] = hallwayDecorator;
                _tileSetHallwayDecorators["HomeTileSet"] = hallwayDecorator;
                _tileSetHallwayDecorators["FireTileSet"] = new FireHallwayDecorator();
                _tileSetHallwayDecorators["MuseumTileSet"] = hallwayDecorator;
                _tileSetHallwayDecorators["PlazaTileSet"] = hallwayDecorator;
                _tileSetHallwayDecorators["AirTileSet"] = new AirHallwayDecorator();
                _tileSetHallwayDecorators["LightningTileSet"] = new LightningHallwayDecorator();
                _tileSetHallwayDecorators["FinalBossTileSet"] = new FinalBossHallwayDecorator();
            }

            return _tileSetHallwayDecorators;
        }
    }

    /// <summary>
    /// The default hallway list: torches at 0.1, paintings at 0.05, barrels and pots in both
    /// orientations, and spike lines along both axes.
    /// </summary>
    public override void InitDecorations () {
        roomDecorations.Add(new WallTorchDecoration() { spawnChance = 0.1f });
        roomDecorations.Add(new PaintingDecoration() { spawnChance = 0.05f });
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        roomDecorations.Add(new EastWestSpikeLineDecoration());
        roomDecorations.Add(new NorthSouthSpikeLineDecoration());
    }

    public void Decorate ( List<Tuple<TileGridSection, Room>> gridHallTupleList ) {
        for ( int i = 0; i < gridHallTupleList.Count; i++ ) {
            Room r = gridHallTupleList[i].Second;
            // Pairs are handled in list order, each in DecorationMode.Room with that pair's room
            // passed through.
            this.Decorate( gridHallTupleList[i].First, DecorationMode.Room, r, 0 );
        }
    }

    public static void DecorateByTileSet ( string tileSetName,
        List<Tuple<TileGridSection,Room>> gridHallTupleList ) {
        // The dictionary indexer throws KeyNotFoundException for a tile set name that is not
        // registered above.
        TileSetHallwayDecorators[tileSetName].Decorate( gridHallTupleList );
    }
}
