/*
 * Adds only the left and right wall corner gradients to globalDecorations1, and does not run the
 * base setup.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class FinalBossDecorator : Decorator {
    public FinalBossDecorator () {
    }

    public override void InitDecorations () {
        globalDecorations1.Add(new LeftWallCornerGradientDecoration());
        globalDecorations1.Add(new RightWallCornerGradientDecoration());
    }
}
