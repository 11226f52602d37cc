/*
 * Forwards wall hits from a trigger to its Projectile. A contact counts when the layer is in the
 * mask and the projectile isn't passing through walls or forceParentHandleWallCol is set, or when
 * railing collisions are on and the collider is tagged Railing.
 */
using UnityEngine;

public class ProjectileWallDetector : MonoBehaviour {
    public Projectile parentProjectile;
    public bool forceParentHandleWallCol;
    public bool collideWithRailings;
    [HideInInspector]
    public LayerMask collisionLayermask;

    void Awake() {
        collisionLayermask = ChaosCollisions.layerUpperWall;
    }

    void Start() {
        if (parentProjectile == null) {
            // Falls back to the Projectile on the direct parent.
            parentProjectile = transform.parent.GetComponent<Projectile>();
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (parentProjectile == null) { return; }

        // A layer's bit is in the mask exactly when OR-ing it in changes nothing, e.g. layer 9 is
        // bit 512.
        if ( ((!parentProjectile.goThroughWalls || forceParentHandleWallCol) &&
            (collisionLayermask == (collisionLayermask | (1 << other.gameObject.layer)))) ||
            (collideWithRailings && other.gameObject.CompareTag("Railing"))
        ) {
            parentProjectile.HandleWallCollision(other);
        } 
    }
}
