/*
 * Fills the lightning tile set's lists. Archways, pits and pillars go in globalDecorations0;
 * doves, benches, banners, grates, barrels, pots, rugs, armor, torches and crates go in
 * roomDecorations; windows, arches, doves, corner gradients, floor tiles, torches, graded wall
 * pieces and rod overlays go in globalDecorations1. The barrels reuse the generic barrel types
 * with a metal barrel prefab swapped in.
 */
using System;
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class LightningDecorator : Decorator {
    public LightningDecorator () {
    }

    public override void InitDecorations () {
        // Base setup runs before any lightning entry is added.
        base.InitDecorations();

        globalDecorations0.Add(new LightningArchwayDeco());
        globalDecorations0.Add(new HallwayPitDecoration());
        globalDecorations0.Add(new AirWallPillarDeco() { spawnChance = 0.25f });

        // Room doves spawn at 0.2 with a minDupeDistance of 8; the separate dove instance in
        // globalDecorations1 keeps its type defaults.
        roomDecorations.Add(new DoveDecoration() {
            spawnChance = 0.2f, minDupeDistance = 8f,
        });
        roomDecorations.Add(new BenchHorBronzeDeco() { spawnChance = 0.3f });
        roomDecorations.Add(new BannerDecoration() { spawnChance = 0.15f });
        roomDecorations.Add(new AirFloorGrateLargeDeco());
        roomDecorations.Add(new AirFloorGrateDeco());
        roomDecorations.Add(new PaintingDecoration());
        // The prefab is loaded from ChaosBundle when InitDecorations runs and replaces the
        // barrel's prefab; both orientations use the same metal barrel asset.
        roomDecorations.Add(new BarrelHorDecoration () {
            prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/MetalBarrelSmall.prefab")
        });
        roomDecorations.Add(new BarrelVertDecoration () {
            prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Lightning/MetalBarrelSmall.prefab")
        });
        roomDecorations.Add(new PotFancyHorDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new PotFancyVertDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new AirRugDeco());
        roomDecorations.Add(new ArmorKnightSpearDeco());
        roomDecorations.Add(new LightningWallTorchDeco());
        roomDecorations.Add(new MetalBarrelDeco());
        roomDecorations.Add(new MetalCrateDeco());
        roomDecorations.Add(new ShieldAndSwordsDecoration());

        globalDecorations1.Add(new LightningWindowDeco());
        globalDecorations1.Add(new LightningWindowLargeDeco());
        globalDecorations1.Add(new LightningWallArchDeco());
        globalDecorations1.Add(new DoveDecoration());
        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());
        // Both large floor tile variants share a 0.04 spawn chance.
        globalDecorations1.Add(new AirLargeFloorTileDeco() { spawnChance = 0.04f });
        globalDecorations1.Add(new AirLargeFloorTileSpecialDeco() { spawnChance = 0.04f });
        globalDecorations1.Add(new LightningWallTorchDeco());
        // Mid, right and left wall pieces are each added in the order Full, 4, 3, 2, 1.
        globalDecorations1.Add(new LightningMidWallDecoFull());
        globalDecorations1.Add(new LightningMidWallDeco4());
        globalDecorations1.Add(new LightningMidWallDeco3());
        globalDecorations1.Add(new LightningMidWallDeco2());
        globalDecorations1.Add(new LightningMidWallDeco1());

        globalDecorations1.Add(new LightningRightWallDecoFull());
        globalDecorations1.Add(new LightningRightWallDeco4());
        globalDecorations1.Add(new LightningRightWallDeco3());
        globalDecorations1.Add(new LightningRightWallDeco2());
        globalDecorations1.Add(new LightningRightWallDeco1());

        globalDecorations1.Add(new LightningLeftWallDecoFull());
        globalDecorations1.Add(new LightningLeftWallDeco4());
        globalDecorations1.Add(new LightningLeftWallDeco3());
        globalDecorations1.Add(new LightningLeftWallDeco2());
        globalDecorations1.Add(new LightningLeftWallDeco1());

        globalDecorations1.Add(new LightningRodOverlayDeco());
    }
}
