/*
 * Registers the air-themed decorations by appending instances to the three lists inherited from
 * Decorator: globalDecorations0, roomDecorations and globalDecorations1. The base setup runs
 * first, and then each entry is added in a fixed order. Some entries get their own spawnChance or
 * minDupeDistance through object initializers. The same decoration type can appear in more than
 * one list with different settings.
 */
using UnityEngine;
using Chaos.ArrayExtensions;

public class AirDecorator : Decorator
{
    public AirDecorator()
        : base()
    {

    }

    public override void InitDecorations()
    {
        // Called before any Add, so whatever the base method puts in these lists comes ahead of
        // the air entries.
        base.InitDecorations();
     
        globalDecorations0.Add(new AirArchwayDeco());
        globalDecorations0.Add(new HallwayPitDecoration());
        globalDecorations0.Add(new AirWallPillarDeco() { spawnChance = 0.25f });
        
        // This DoveDecoration instance carries spawnChance 0.2 and minDupeDistance 8. The one
        // added to globalDecorations1 below is a separate instance left at its defaults, and so is
        // the second BenchHorStoneDeco.
        roomDecorations.Add(new DoveDecoration() { spawnChance = 0.2f, minDupeDistance = 8 });
        roomDecorations.Add(new BenchHorStoneDeco() { spawnChance = 0.3f });

        roomDecorations.Add(new BannerDecoration() { spawnChance = 0.15f });
        roomDecorations.Add(new AirShieldDeco());
        roomDecorations.Add(new AirFloorGrateLargeDeco());
        roomDecorations.Add(new AirTrapDoorDecoSmall());
        roomDecorations.Add(new AirFloorGrateDeco());
        roomDecorations.Add(new PaintingDecoration());

        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotFancyHorDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new PotFancyVertDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new AirRugDeco());
        roomDecorations.Add(new BronzeBustDeco());

        globalDecorations1.Add(new BenchHorStoneDeco());
        globalDecorations1.Add(new AirWindowDeco());
        globalDecorations1.Add(new AirWindowLargeDeco());
        globalDecorations1.Add(new AirWallArchDeco());
        
        globalDecorations1.Add(new DoveDecoration());

        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());
        globalDecorations1.Add(new AirLargeFloorTileDeco() { spawnChance = 0.04f});
        globalDecorations1.Add(new AirLargeFloorTileSpecialDeco() { spawnChance = 0.04f });

        // Mid, right and left wall decorations follow the same pattern, each family added from the
        // Full variant down to 1.
        globalDecorations1.Add(new AirMidWallDecoFull() );
        globalDecorations1.Add(new AirMidWallDeco4() );
        globalDecorations1.Add(new AirMidWallDeco3());
        globalDecorations1.Add(new AirMidWallDeco2());
        globalDecorations1.Add(new AirMidWallDeco1());

        globalDecorations1.Add(new AirRightWallDecoFull() );
        globalDecorations1.Add(new AirRightWallDeco4() );
        globalDecorations1.Add(new AirRightWallDeco3());
        globalDecorations1.Add(new AirRightWallDeco2());
        globalDecorations1.Add(new AirRightWallDeco1());

        globalDecorations1.Add(new AirLeftWallDecoFull() );
        globalDecorations1.Add(new AirLeftWallDeco4() );
        globalDecorations1.Add(new AirLeftWallDeco3());
        globalDecorations1.Add(new AirLeftWallDeco2());
        globalDecorations1.Add(new AirLeftWallDeco1());

        //flag overlay
        globalDecorations1.Add(new AirFlagOverlayDeco());

    }
}
