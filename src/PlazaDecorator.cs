/*
 * Plaza tile set decorations, all in globalDecorations1 and without the base setup: the home set's
 * corner gradients, followed by plaza floor, grass and top, mid and bottom wall tiles.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class PlazaDecorator : Decorator {
    public PlazaDecorator () {
    }

    public override void InitDecorations () {
        globalDecorations1.Add(new HomeLeftWallCornerGradientDecoration());
        globalDecorations1.Add(new HomeRightWallCornerGradientDecoration());
        globalDecorations1.Add(new PlazaLargeFloorTileDecoration());
        globalDecorations1.Add(new PlazaHorVertTileDecoration());
        globalDecorations1.Add(new PlazaGrassTileDeco());
        globalDecorations1.Add(new PlazaTopWallLargeTileDeco());
        globalDecorations1.Add(new PlazaMidWallLargeTileDeco());
        globalDecorations1.Add(new PlazaBotWallLargeTileDeco());
    }


}
