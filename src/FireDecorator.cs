/*
 * Fills the fire tile set's three decoration lists. Pits, furnaces, mine tracks, pillars and
 * torches go in globalDecorations0; baskets, barrels, pots, burnt banners and wall displays go in
 * roomDecorations; floor tiles, grates, lava, lower furnaces and corner gradients go in
 * globalDecorations1. Some entries override spawnChance when created, and the rest keep their
 * type's own value.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class FireDecorator : Decorator {
    public FireDecorator () {
    }

    public override void InitDecorations () {
        // Runs the base Decorator setup first, so anything it adds comes before the fire entries
        // in each list.
        base.InitDecorations();

        globalDecorations0.Add(new HallwayPitDecoration());
        globalDecorations0.Add(new WallFurnaceDeco());
        globalDecorations0.Add(new WallFurnaceSmallDeco());
        // Three of the five mine track pieces get a 0.15 spawn chance, while the bottom-right and
        // top-right pieces keep their own default.
        globalDecorations0.Add(new MineTrackDeco() { spawnChance = 0.15f });
        globalDecorations0.Add(new MineTrackBotLeftDeco() { spawnChance = 0.15f });
        globalDecorations0.Add(new MineTrackBotRightDeco());
        globalDecorations0.Add(new MineTrackTopRightDeco());
        globalDecorations0.Add(new MineTrackTopLeftDeco() { spawnChance = 0.15f });
        globalDecorations0.Add(new WallPillarDecoration() { spawnChance = 0.25f });
        globalDecorations0.Add(new WallTorchDecoration());


        roomDecorations.Add(new WoodenBasketDeco());
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        roomDecorations.Add(new FireBannerBurntDecoration() { spawnChance = 0.15f });
        roomDecorations.Add(new ShieldAndSwordsDecoration());
        roomDecorations.Add(new ArmorDisplayDecoration());
        roomDecorations.Add(new WeaponRackDeco());
        // This is a second WallTorchDecoration instance, separate from the one in
        // globalDecorations0, so each list holds its own object and settings.
        roomDecorations.Add(new WallTorchDecoration());
        roomDecorations.Add(new PaintingDecoration());

        // Large floor tiles are set to 0.025, far rarer than the 0.15 and 0.25 overrides above.
        globalDecorations1.Add(new LargeFloorTileDecoration() { spawnChance = 0.025f });
        globalDecorations1.Add(new FireFloorGrateDecoration());
        globalDecorations1.Add(new FireFloorGrateCircularDecoration());
        globalDecorations1.Add(new TopWallLavaDecoration());
		globalDecorations1.Add(new LowerWallFurnaceDecoration());
        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());

        globalDecorations1.Add(new LavaVarDeco());

    }
}
