/*
 * Home tile set decorations: only home-specific wall corner gradients and wall edges, all in
 * globalDecorations1, with no call to the base setup.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class HomeDecorator : Decorator {
    public HomeDecorator () {
    }

    public override void InitDecorations () {
        globalDecorations1.Add( new HomeLeftWallCornerGradientDecoration() );
        globalDecorations1.Add( new HomeRightWallCornerGradientDecoration() );
        globalDecorations1.Add(new HomeLeftWallEdgeDecoration());
        globalDecorations1.Add(new HomeRightWallEdgeDecoration());
    }
}
