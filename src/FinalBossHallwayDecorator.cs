/*
 * Hallway decorator that adds nothing, because its empty override skips HallwayDecorator's default
 * room decorations.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class FinalBossHallwayDecorator : HallwayDecorator {
    public FinalBossHallwayDecorator () {
    }

    public override void InitDecorations () {
    }
}
