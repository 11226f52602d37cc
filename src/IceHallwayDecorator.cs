/*
 * Ice hallway decorations. This calls the base first, so HallwayDecorator's defaults stay and the
 * ice entries are appended after them.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class IceHallwayDecorator : HallwayDecorator {
    public IceHallwayDecorator () {
    }

    public override void InitDecorations () {
        base.InitDecorations();

        roomDecorations.Add(new IceHallwayFloorDecoration());
        roomDecorations.Add(new IceBannerFrozenDecoration() { spawnChance = 0.02f });
        // The base list already added barrels and pots, so each of these four types ends up in
        // roomDecorations twice, as separate instances.
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        roomDecorations.Add(new IcicleDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new WallTorchDecoration());
        roomDecorations.Add(new IceWindowDeco());
        roomDecorations.Add(new PaintingDecoration(){spawnChance = 0.03f});
    }
}
