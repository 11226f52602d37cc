/*
 * Hallway decorations for the fire tile set. The override does not call the base, so these entries
 * replace HallwayDecorator's default torches, paintings and spike lines.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class FireHallwayDecorator : HallwayDecorator {
    public FireHallwayDecorator () {
    }

    public override void InitDecorations () {
        roomDecorations.Add(new BarrelHorDecoration());
        roomDecorations.Add(new BarrelVertDecoration());
        roomDecorations.Add(new PotHorDecoration());
        roomDecorations.Add(new PotVertDecoration());
        // Burnt banners drop to 0.02 here, against 0.15 in fire rooms.
        roomDecorations.Add(new FireBannerBurntDecoration() { spawnChance = 0.02f });
        roomDecorations.Add(new WallTorchDecoration());
        roomDecorations.Add(new ShieldAndSwordsDecoration());
        roomDecorations.Add(new PaintingDecoration() { spawnChance = 0.03f });
    }
}
