/*
 * Museum tile set decorations: museum wall corner gradients plus the home set's wall edge
 * decorations, all in globalDecorations1, without the base setup.
 */
using UnityEngine;
using Rewired;
using Chaos;
using UnityEngine.UI;

public class MuseumDecorator : Decorator {
    public MuseumDecorator () {
    }

    public override void InitDecorations () {
        globalDecorations1.Add( new MuseumLeftWallCornerGradientDecoration() );
        globalDecorations1.Add( new MuseumRightWallCornerGradientDecoration() );
        globalDecorations1.Add( new HomeLeftWallEdgeDecoration() );
        globalDecorations1.Add( new HomeRightWallEdgeDecoration() );
    }
}
