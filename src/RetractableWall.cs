/*
 * Toggles a wall between shown and hidden by switching its SpriteRenderer and every Collider2D on
 * it or its children together. Start applies the inspector's activated value silently; later
 * Activate and Disable calls play a rumble sound, and Disable can destroy the wall instead when
 * destroyOnDeactivation is set.
 */
using UnityEngine;

public class RetractableWall : MonoBehaviour {
    SpriteRenderer sprite;
    Collider2D[] colliders;

    public bool activated;
    public bool destroyOnDeactivation;
    public MapDirections wallType;

    private void Awake() {
        sprite = GetComponent<SpriteRenderer>();
        // Colliders are cached once here, so colliders added later are not toggled.
        colliders = GetComponentsInChildren<Collider2D>();
    }

    // Use this for initialization
    void Start() {
        if (activated) {
            Activate(true);
        } else {
            Disable(true);
        }
    }

    /// <summary>
    /// isOnAwake only suppresses the sound on the first, silent setup.
    /// </summary>
    public void Activate(bool isOnAwake = false) {
        if (!isOnAwake) {
            SoundManager.PlayAudio("Rumble");
        }
        sprite.enabled = true;

        for(int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = true;
        }

        activated = true;
    }

    public void Disable(bool isOnAwake = false) {
        if (!isOnAwake) {
            SoundManager.PlayAudio("Rumble");
            // Destruction is skipped during Start, so a wall that begins deactivated is only
            // hidden and can still be activated.
            if (destroyOnDeactivation) {
                Destroy(gameObject);
                return;
            }
        }

        sprite.enabled = false;

        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = false;
        }

        activated = false;
    }
}
