/*
 * Builds physics layer masks from named layers and keeps them in static fields for other code to
 * read. InitializeLayermasks must run before the fields are used, because until then every field
 * is 0, which matches no layer.
 */
using UnityEngine;

public static class ChaosCollisions
{
    public static int layerAll = 0;
    public static int layerAllWall = 0;
    public static int layerAllWallAndObst = 0;
    public static int layerUpperWall = 0;
    public static int layerUpperWallAndObst = 0;
    public static int layerPit = 0;
    public static int layerAllyFloor = 0;
    public static int layerPlayer = 0;
    public static int layerEnemy = 0;
    public static int layerDestructible = 0;
    public static int layerAttack = 0;
    public static int layerPlayerDetector = 0;
    private static bool layermasksInitialied = false;

    public static void InitializeLayermasks()
    {
        if (layermasksInitialied)
        {
            return;
        }

        // The flag is set first, so every later call returns at once and the masks are never
        // rebuilt.
        layermasksInitialied = true;
        // Each term sets one bit at a layer's index. NameToLayer returns -1 for an unknown name,
        // and C# uses only the low five bits of a shift count, so such a term sets bit 31 instead.
        layerAll = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("LowerWall") | 1 << LayerMask.NameToLayer("Pit") | 1 << LayerMask.NameToLayer("Obstacle");
        layerAllWall = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("LowerWall");
        layerAllWallAndObst = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("LowerWall") | 1 << LayerMask.NameToLayer("Obstacle");
        layerUpperWall = 1 << LayerMask.NameToLayer("Wall");
        layerUpperWallAndObst = 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Obstacle");
        layerPit = 1 << LayerMask.NameToLayer("Pit");
        layerAllyFloor = 1 << LayerMask.NameToLayer("AllyFloorContact");
        layerPlayer = 1 << LayerMask.NameToLayer("Player");
        layerEnemy = 1 << LayerMask.NameToLayer("Enemy");
        layerDestructible = 1 << LayerMask.NameToLayer("Destructible");
        // These two hold the layer index itself, not a one-bit mask.
        layerPlayerDetector = LayerMask.NameToLayer("PlayerDetector");
        layerAttack = LayerMask.NameToLayer("Attack");
    }
}
