/*
 * Vine whip melee object whose collider StartAttack turns on and EndAttack turns off. EndAttack
 * detaches the object from its parent and destroys it after 0.5 s. destroyQueued keeps Update from
 * running the base end checks again during that delay.
 */
using UnityEngine;

#pragma warning disable 1591

public class VineWhipObject : MeleeAttackObject
{
    private static GameObject       prefab;
    public static   GameObject      Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/VineWhipObject.prefab"));
    
    private bool                    destroyQueued = false;
    private float                   destroyDelay  = .5f;
    
    public override void Update() { if(!destroyQueued){ base.Update();} }
    
    public void StartAttack()
    {
        ToggleAttackCollider(true);
    }
    
    public override void EndAttack()
    {
        ToggleAttackCollider(false);
        // Detaching keeps the whip where it is for the delay, instead of moving with its former
        // parent.
        transform.SetParent(null);
        
        destroyQueued = true;
        Destroy(gameObject, destroyDelay);
    }

    private void ToggleAttackCollider(bool givenStatus)
    {
        if (attackCol != null)
        {
            attackCol.enabled = givenStatus;
        }
    }
}
