/*
 * Lightning hallway decorations. The override skips the base call, so HallwayDecorator's defaults
 * are not included and this list stands alone.
 */
using System;
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class LightningHallwayDecorator : HallwayDecorator {
    public LightningHallwayDecorator () {
    }

    public override void InitDecorations () {
        roomDecorations.Add(new PaintingDecoration() { spawnChance = 0.08f });
        // As in lightning rooms, both barrel orientations get the metal barrel prefab from
        // ChaosBundle, loaded when InitDecorations runs.
        roomDecorations.Add(new BarrelHorDecoration () {
            prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/MetalBarrelSmall.prefab")
        });
        roomDecorations.Add(new BarrelVertDecoration () {
            prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/MetalBarrelSmall.prefab")
        });
        roomDecorations.Add(new PotFancyHorDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new PotFancyVertDecoration() { spawnChance = 0.02f });
        // Banners drop to 0.02 here, against 0.15 in lightning rooms, while bronze benches rise
        // from 0.3 to 0.4.
        roomDecorations.Add(new BannerDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new BenchHorBronzeDeco () { spawnChance = 0.4f });
        // In hallways, windows and floor grates are room decorations, whereas lightning rooms put
        // windows in globalDecorations1.
        roomDecorations.Add(new LightningWindowDeco());
        roomDecorations.Add(new LightningWindowLargeDeco());
        roomDecorations.Add(new LightningFloorGrateHorDeco());
        roomDecorations.Add(new LightningFloorGrateVertDeco());
        roomDecorations.Add(new ArmorKnightSpearDeco());
        roomDecorations.Add(new LightningWallTorchDeco());
        roomDecorations.Add(new MetalBarrelDeco());
        roomDecorations.Add(new MetalCrateDeco());
        roomDecorations.Add(new ShieldAndSwordsDecoration());
    }
}
