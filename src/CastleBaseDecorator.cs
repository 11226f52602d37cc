/*
 * Fills the decorator's lists with the castle-base set. Pillars, hallway pits, archways and the
 * four room dividers go to globalDecorations0, common props go to roomDecorations, and corner
 * gradients and large floor tiles go to globalDecorations1. It does not call base.InitDecorations,
 * and no entry overrides spawnChance.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class CastleBaseDecorator : Decorator
{
    public CastleBaseDecorator()
        : base()
    {

    }

    public override void InitDecorations()
    {
        
        globalDecorations0.Add(new WallPillarDecoration());
        globalDecorations0.Add(new HallwayPitDecoration());
        globalDecorations0.Add(new ArchwayDecoration());
        
        roomDecorations.Add(new RugDecoration());

        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        roomDecorations.Add(new ShelfDecoration());
        roomDecorations.Add(new WallTorchDecoration());
        roomDecorations.Add(new PaintingDecoration());
        roomDecorations.Add(new BannerDecoration());


        // These dividers are added after the room list but still go into globalDecorations0,
        // behind the archway entry.
        globalDecorations0.Add(new RoomDivNorthDecoration());
        globalDecorations0.Add(new RoomDivEastDecoration());
        globalDecorations0.Add(new RoomDivWestDecoration());
        globalDecorations0.Add(new RoomDivSouthDecoration());

        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());
        globalDecorations1.Add(new LargeFloorTileDecoration());

    }
}
