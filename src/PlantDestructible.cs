/*
 * A destructible plant that, when broken, throws a leaf burst for each configured entry and swaps
 * to a broken sprite if both renderer and sprite are set, all before the base break.
 */
using UnityEngine;

public class PlantDestructible : Destructible 
{
    public LeafAuxParticleEffect[] leafEmitEntry;
    public Sprite breakSprite;
    public SpriteRenderer destructibleRenderer;

    public override void Break()
    {
        EmitLeaves(14);

        if (destructibleRenderer != null && breakSprite != null)
        {
            destructibleRenderer.sprite = breakSprite;
        }

        base.Break();
    }

    private void EmitLeaves(int particleCount = 14)
    {
        if (leafEmitEntry.Length == 0)
        {
            return;
        }

        for (int i = 0; i < leafEmitEntry.Length; i++)
        {
            // Count, offset and leaf colour all come from the entry.
            PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(leafEmitEntry[i].particleCount, transform.position + leafEmitEntry[i].positionOffset, leafColor: leafEmitEntry[i].leafColor);
        }
    }
}
