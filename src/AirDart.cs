/*
 * The first ResetProjectile call turns into a one-time break: it slows the dart, plays Break,
 * disables its attack and wall colliders and destroys it after 0.25 seconds. Later calls return at
 * once.
 */
using UnityEngine;

public class AirDart : Projectile {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/AirDart.prefab"));
        }
    }
    
    private bool destroyQueued = false;

    public override void ResetProjectile() {
        if(destroyQueued == true) { return; }

        destroyQueued = true;
        destroyOnDisable = false;
        moveSpeed = 8f;
        anim.Play("Break", -1, 0);
        attackBox.gameObject.SetActive(false);
        wallCollider.gameObject.SetActive(false);
        
        Destroy(gameObject, 0.25f);
    }
}
