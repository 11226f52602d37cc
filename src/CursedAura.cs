using UnityEngine;

/// <summary>
/// The pooled dark aura under a cursed item (in a store or dropped): it loops around the item and
/// stops by itself once the item is gone or inactive.
/// </summary>
public class CursedAura : ParticleEffect
{
    public void Play(GameObject followObj, Vector3 offset)
    {
        followOffset = offset;
        Play(null, followObj.transform.position + offset, null, null, followObj.transform);
        reqFollowTrans = true;
    }
}
