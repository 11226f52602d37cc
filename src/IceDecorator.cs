/*
 * Fills the ice tile set's decoration lists. Pillars, pits and archways go in globalDecorations0;
 * rugs, icicles, containers, shelves, paintings, banners and windows go in roomDecorations; room
 * dividers, windows, grates, snow, frost, icicle overlays and corner gradients go in
 * globalDecorations1. No entry overrides spawnChance, so each keeps its type's own value.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class IceDecorator : Decorator {
    public IceDecorator () {
    }

    public override void InitDecorations () {
        // Base setup runs first, so its entries come before the ice ones.
        base.InitDecorations();

        globalDecorations0.Add(new IceWallPillarDecoration());
        globalDecorations0.Add(new HallwayPitDecoration());
        globalDecorations0.Add(new IceArchwayDecoration());

        roomDecorations.Add(new RugDecoration());
        roomDecorations.Add(new IcicleDecoration());
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        roomDecorations.Add(new ShelfDecoration());
        roomDecorations.Add(new WallTorchDecoration());
        roomDecorations.Add(new PaintingDecoration());
        roomDecorations.Add(new IceBannerFrozenDecoration ());
        roomDecorations.Add(new IceWindowDeco());

        globalDecorations1.Add(new RoomDivNorthDecoration());
        globalDecorations1.Add(new RoomDivEastDecoration());
        globalDecorations1.Add(new RoomDivWestDecoration());
        globalDecorations1.Add(new RoomDivSouthDecoration());
        // IceWindowDeco is added both to roomDecorations above and here, as two separate
        // instances.
        globalDecorations1.Add(new IceWindowDeco());
        globalDecorations1.Add(new IceGrateDeco());
        globalDecorations1.Add(new FloorSnowDecoration());

        globalDecorations1.Add(new LeftSideFloorSnowDecoration());
        globalDecorations1.Add(new RightSideFloorSnowDecoration());
        globalDecorations1.Add(new FloorFrostDecoration());
        // Unlike the fire set, the large floor tile keeps its default spawn chance here.
        globalDecorations1.Add(new LargeFloorTileDecoration());

        globalDecorations1.Add(new WallFrostDecoration());
        globalDecorations1.Add(new WallIcicleDecoration());
        globalDecorations1.Add(new LeftWallCornerSnowDecoration());
        globalDecorations1.Add(new RightWallCornerSnowDecoration());
        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());
        globalDecorations1.Add(new OverlayIcicleDecoration());
        globalDecorations1.Add(new OverlayIcicleBotLeftWallDeco());
        globalDecorations1.Add(new OverlayIcicleBotRightWallDeco());


    }
}
