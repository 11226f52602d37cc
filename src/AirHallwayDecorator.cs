/*
 * Fills only roomDecorations with the air-themed hallway set, setting spawnChance to 0.15 for
 * paintings, 0.02 for fancy pots and banners and 0.4 for benches. Unlike AirDecorator it does not
 * call base.InitDecorations, so these twelve entries are all this method adds.
 */
using UnityEngine;

public class AirHallwayDecorator : HallwayDecorator
{
    public AirHallwayDecorator()
        :base()
    {

    }

    public override void InitDecorations()
    {
        roomDecorations.Add(new AirFloorHallwayGrateDeco());
        roomDecorations.Add(new PaintingDecoration() { spawnChance = 0.15f });
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotFancyHorDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new PotFancyVertDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new BannerDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new BenchHorStoneDeco() { spawnChance = 0.4f });
        roomDecorations.Add(new AirWindowDeco());
        roomDecorations.Add(new AirWindowLargeDeco());
        roomDecorations.Add(new BronzeBustDeco());
        roomDecorations.Add(new AirShieldDeco());
    }
}
