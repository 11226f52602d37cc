/*
 * Pulls chosen rigidbodies toward this object. Bodies enter a list through the trigger.
 * FixedUpdate records this object's position and adds a pull toward it to each listed body's
 * velocity. LateUpdate then drops bodies that were destroyed or that lie beyond the escape radius
 * from that recorded position.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 649

//NOTICE: This script is supposed to be attached to a rigidbody object which exerts force to other rigidbodies
public class GravityEffector : MonoBehaviour {
    private Rigidbody2D currentRB;

    public float pullForce = 10.0f;
    public float maxForce = 99.0f;
    public float escapeRadius = 5.0f;
    private float sqEscRadius = 25.0f;

    public Collider2D collider;

    private List<Rigidbody2D> rbList = new List<Rigidbody2D>();
    public List<GameObject> ignoreList;

    private Vector3 currentPosition;
    private Vector2 forceVector;

    private void Awake() {
        collider = GetComponent<Collider2D>() ?? GetComponentInChildren<Collider2D>() ?? GetComponentInParent<Collider2D>() ?? collider;
        ignoreList = new List<GameObject>();
    }

    private void Start() {
        // Squared once so the distance checks compare squared magnitudes without a square root;
        // the default radius of 5 gives 25.
        sqEscRadius = escapeRadius * escapeRadius;
    }

    private void LateUpdate() {
        for (int i = rbList.Count - 1; i >= 0; --i) {
            if (rbList[i] == null || Vector2.SqrMagnitude(rbList[i].transform.position - currentPosition) > sqEscRadius) {
                rbList.RemoveAt(i);
            }
        }
    }

    private void FixedUpdate() {
        currentPosition = transform.position;
        for (int i = rbList.Count - 1; i >= 0; --i) {
            currentRB = rbList[i];
            if (currentRB == null || currentRB.bodyType == RigidbodyType2D.Static) continue;
            forceVector = (currentPosition - currentRB.transform.position).normalized * pullForce;
            // The pull is added straight to velocity on every physics step. With pullForce 10 and
            // a body at rest, its speed becomes 10 after one step, and it is capped at maxForce
            // (99 by default).
            currentRB.velocity = Vector2.ClampMagnitude(currentRB.velocity + forceVector, maxForce);
        }
    }

    private void OnTriggerEnter2D(Collider2D col) {
        currentRB = col.gameObject.GetComponentInParent<Rigidbody2D>();
        if (currentRB == null || ignoreList.Contains(currentRB.gameObject)) return;
        // Only entities and projectiles are pulled; chests, mini-bosses and bosses are left out
        // even when they are entities.
        if (currentRB.GetComponent<TreasureChest>() != null) return;
        if (currentRB.GetComponent<Entity>() == null && currentRB.GetComponent<Projectile>() == null) return;
        if (currentRB.GetComponent<MiniBoss>() != null || currentRB.GetComponent<Boss>() != null) return;
        if(!rbList.Contains(currentRB)) rbList.Add(currentRB);
    }
}
