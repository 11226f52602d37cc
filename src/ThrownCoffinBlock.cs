/*
 * Drives a coffin block that hops several times along jumpVector before being destroyed. Each
 * landing is followed by up to jumpCountMax hops, making jumpCountMax + 1 landings in all. Until
 * the hops run out, OnLanding queues the next one after jumpInterval and clears the throw flags.
 * Update then throws the block jumpRange along jumpVector. InitThrow marks each throw as the last
 * one, and OnLanding undoes that while hops remain. Every landing enables the attack collider for
 * 0.125 s and spawns dust and debris, and OnDestroy releases more debris.
 */
using UnityEngine;

public class ThrownCoffinBlock : ThrownItem {
    private static GameObject prefab;

    //Attack
    public Attack attack;
    public Collider2D attackCol;
    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(0.125f);
    private bool attackEnabled;

    //Jump Stats
    public int jumpCountMax;
    public Vector2 jumpVector;
    public float jumpInterval = 0.25f;
    public float jumpRange = 4;
    private int jumpCounter;

    //Jump State
    private int jumpStopwatchID = -1;
    private bool jumpQueued;

    //Shared
    public int paletteIndexOverride = -1;

    public static GameObject Prefab {
        get {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownCoffinBlock.prefab");
        }
    }

    public override void Awake() {
        base.Awake();

        spriteTrans = transform.Find("ItemSprite");
    }

    public override void Start() {
        base.Start();

        //Set Palette Index Override
        if (paletteIndexOverride >= 0)
            spriteRenderer.material.SetFloat("_PaletteIndex", paletteIndexOverride);
    }

    public override void Update() {
        if (spriteRenderer != null)
            spriteRenderer.sortingLayerName = spriteTrans.localPosition.y > 2f ? "OverlayDoodad" : "Actor";

        //Handle Jump
        if (jumpQueued && ChaosStopwatch.Check(jumpStopwatchID)) {
            jumpQueued = false;

            // The hop starts from wherever the block landed.
            targetPosition = (Vector2)transform.position + (jumpVector * jumpRange);

            //Check if blocked by a wall
            Vector2 blockCheck = GetLineCastTargetPosition(transform.position, targetPosition);
            // If the line cast returns any point other than the target, jumpCountMax is zeroed, so
            // this hop still happens but its landing queues no further hop.
            if (blockCheck != targetPosition)
                jumpCountMax = 0;

            InitThrow();
            return;
        }

        if (attackEnabled && !attackStopwatch.IsRunning) {
            attackEnabled = false;
            attackCol.enabled = false;
        }
    }

    public override void InitThrow() {
        base.InitThrow();

        // InitThrow treats every throw as the last one, and OnLanding clears the flag while hops
        // remain.
        destroyAfterLanding = true;
    }

    public override void OnLanding() {
        //Handle Counter
        if (jumpCounter < jumpCountMax) {
            jumpCounter++;

            jumpStopwatchID = ChaosStopwatch.Begin(jumpInterval);

            jumpQueued = true;
            // Clearing these flags before base.OnLanding runs readies the block for InitThrow on
            // the next hop.
            throwInitiated = false;
            throwComplete = false;
            destroyAfterLanding = false;
            destroyTime = 0.25f;
        }

        //Continue on as normal
        base.OnLanding();

        //Handle Attack
        attackEnabled = true;
        attackCol.enabled = true;
        attackStopwatch.IsRunning = true;

        //Burst Effect
        Vector2 currentPosition = transform.position;

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 1, emitPosition: currentPosition);
        PoolManager.GetPoolItem<ParticleEffect>("FloorCraterSmall").Emit(1, currentPosition);
        SoundManager.PlayAudioWithDistance("EarthExplosion", currentPosition, overridePitch: SoundManager.StandardPitchRange);
        // The points run from 6.5 units above the block at i = 1 down to 2.5 at i = 5, while the
        // second argument falls from 4 to 0.
        for (int i = 1; i <= 5; i++) {
            Vector2 randomPosition = currentPosition +
                    (Vector2.up * (2.5f + (5 - i)));
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(0, 5 - i, randomPosition, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
        }
        // This places four points 2 units up, at x = ±0.75 and ±1.5, with a second argument of 2
        // for the inner pair and 1 for the outer pair.
        for (int i = -1; i <= 1; i += 2) {
            for (int j = 1; j <= 2; j++) {
                Vector2 randomPosition = currentPosition +
                    (Vector2.up * 2) +
                    (Vector2.right * (i * 0.75f * j));
                PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(0, 3 - j, randomPosition, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
            }
        }

        //Break Screen
        CameraController.ShakeCamera();
    }

    private void OnDestroy() {
        //Huge cloud of debris
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle((RockDebrisType)(paletteIndexOverride >= 0 ? 2 : 0), 5, transform.position + Vector3.up, RockDebrisEmitter.SmallCircleSlowExplosionOverride);

        //Debris clouds above corpse
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle((RockDebrisType)(paletteIndexOverride >= 0 ? 2 : 0), 3, transform.position + (Vector3.up * 1.66f), RockDebrisEmitter.SmallCircleSlowExplosionOverride);

        //Chunks on either side
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle((RockDebrisType)(paletteIndexOverride >= 0 ? 2 : 0), 2, transform.position + (Vector3.left * 0.75f), RockDebrisEmitter.SmallCircleSlowExplosionOverride);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle((RockDebrisType)(paletteIndexOverride >= 0 ? 2 : 0), 2, transform.position + (Vector3.right * 0.75f), RockDebrisEmitter.SmallCircleSlowExplosionOverride);
    }
}
