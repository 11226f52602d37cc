/*
 * Handles a wall segment that breaks when an object whose name matches destroyOnGameObjectName
 * enters its trigger. Awake caches child components and emits a burst of rocks. On a match,
 * CallDestroy emits more rocks, plays a rumble, hides the sprite and turns off the collider, then
 * starts a ChaosStopwatch. Update polls that stopwatch each frame and destroys the GameObject once
 * it expires.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallWaveColumn : MonoBehaviour
{
    private ParticleSystem rockEmitter;
    private SpriteRenderer sprite;
    private Collider2D wallCollider;

    private bool destroyQueued;
    private int delayStopwatchID;
    /// <summary>
    /// Seconds between the break and removal, during which only the rock particles stay visible.
    /// </summary>
    private float destroyDelay = 1f;
    public string destroyOnGameObjectName = "WallDestroyer"; // Name of the GameObject to trigger destruction

    private void Awake()
    {
        rockEmitter = transform.Find("RockEmitter").GetComponent<ParticleSystem>();
        rockEmitter.Emit(50);

        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        wallCollider = transform.Find("WallCollider").GetComponent<Collider2D>();

        destroyQueued = false;
    }

    private void Update()
    {
        // Handle delayed destruction
        if (destroyQueued && ChaosStopwatch.Check(delayStopwatchID))
        {
            Destroy(gameObject);
        }
    }

    private void CallDestroy()
    {
        // Start wall destruction animation and play sound
        rockEmitter.Emit(50);
        SoundManager.PlayAudioWithDistance("Rumble", transform.position);
        sprite.enabled = false;
        wallCollider.enabled = false;

        // Queue destruction after delay
        delayStopwatchID = ChaosStopwatch.Begin(destroyDelay);
        destroyQueued = true;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Trigger destruction when the WallDestroyer hits the wall
        if (other.gameObject != null && other.gameObject.name == destroyOnGameObjectName)
        {
           CallDestroy();
        }
    }
}
