/*
 * Grabs entities it hits and drags them along with it. When boomerangReturning is set, it first
 * halts for delayStopwatchTime and then resumes. OnTargetHit records each qualifying entity with a
 * fixed offset. After the pause, every Update moves each recorded body to the projectile's
 * position plus its offset. ResetProjectile fires resetEventHandler, drops all held entities and
 * plays a burst and a sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class MortalCoilProjectile : Projectile
{
    public delegate void ResetEventHandler();

    private static GameObject prefab;

    public Sprite[] tipSprites;
    private bool spriteChanged;

    private bool targetHit;
    private Entity targetEntity;

    /// <summary>
    /// Parallel lists: entry i of hitPositionList is the offset at which entry i of hitTargetsList
    /// is held, so both are appended together and cleared together.
    /// </summary>
    private List<Entity> hitTargetsList = new List<Entity>();
    private List<Vector2> hitPositionList = new List<Vector2>();

    [HideInInspector]
    public ChaosQuickStopwatch delayStopwatch;
    public float delayStopwatchTime = 0.125f;
    private bool delayStarted;
    public bool delayCompleted;

    public ResetEventHandler resetEventHandler;

    private int hitCount;
    private Vector2 currentPosition;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/MortalCoilProjectile.prefab")); }
    }

    public override void Awake()
    {
        base.Awake();

        targetEntity = null;
        targetHit = false;
    }

    public override void Start()
    {
        // The lifetime covers the pause plus 1.25 s, so the default 0.125 gives 1.375 s.
        lifeTime = delayStopwatchTime + 1.25f;

        base.Start();

        attackBox.entityCollisionEventHandlers += OnTargetHit;

        // The stopwatch is only created here, so delayStopwatch is null until Start has run.
        delayStopwatch = new ChaosQuickStopwatch(delayStopwatchTime);

        if (parentObject != null)
        {
            SoundManager.PlayAudioWithDistance("MortalCoil", parentObject.transform.position);
        }
    }

    public override void Update()
    {
        if (boomerangReturning)
        {
            // On the first returning frame the stopwatch starts and the projectile stops with
            // velocity updates off. Every frame until the stopwatch stops returns early, skipping
            // base.Update and the dragging below.
            if (!delayCompleted)
            {
                if (!delayStarted)
                {
                    delayStarted = true;
                    delayStopwatch.IsRunning = true;
                    updateVelocity = false;
                    rigidbody2D.velocity = Vector2.zero;
                }

                if (!delayStopwatch.IsRunning)
                {
                    delayCompleted = true;
                    updateVelocity = true;
                }

                return;
            }

            // Once the stopwatch's percentage passes 0.8, the collider widens to 0.8125 and the
            // second tip sprite is shown, just once.
            if (!spriteChanged && delayStopwatch.TimePercentage > 0.8f)
            {
                ((CircleCollider2D)attackBox.collider).radius = 0.8125f;
                projectileSpriteRenderer.sprite = tipSprites[1];
                spriteChanged = true;
            }
        }

        base.Update();

        hitCount = hitTargetsList.Count;
        currentPosition = transform.position;

        for (int i = 0; i < hitCount; i++)
        {
            // Destroyed entities are skipped, but their offsets stay, so the indices still line
            // up.
            if (hitTargetsList[i] == null)
                continue;

            hitTargetsList[i].rigidbody2D.MovePosition(currentPosition + hitPositionList[i]);
        }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        if (resetEventHandler != null)
        {
            resetEventHandler();
        }

        hitTargetsList.Clear();
        hitPositionList.Clear();

        ChaosBurst.Spawn(transform.position, 5);
        SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, overridePitch: Random.Range(1.1f, 1.2f));
    }

    private void OnTargetHit(Entity hitEntity)
    {
        // Only entities with a Dynamic rigidbody are grabbed, and not Destructibles or those whose
        // health sets ignoreGrab.
        if (hitEntity == null || hitEntity is Destructible || hitEntity.rigidbody2D == null || hitEntity.rigidbody2D.bodyType != RigidbodyType2D.Dynamic || hitEntity.health.ignoreGrab)
            return;

        if (!hitTargetsList.Contains(hitEntity))
        {
            hitTargetsList.Add(hitEntity);
            // The offset is half of moveVector plus the unit direction to the entity. With
            // moveVector (1,0) and the entity straight above, that gives (0.5,0.5). Duplicates are
            // skipped, so each entity keeps its first offset.
            hitPositionList.Add((0.5f * ((Vector3)moveVector + (hitEntity.transform.position - transform.position).normalized)));
        }
    }
}
