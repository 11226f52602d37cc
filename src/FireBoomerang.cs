/*
 * A spinning fire boomerang. Its speed eases from 8 up to its starting speed over one second, and
 * each physics step steers it toward targetLocation, which follows parentTrans once it is
 * returning. A spin loop plays during flight and stops when the reset spawns its fire explosion.
 */
using UnityEngine;

public class FireBoomerang : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireBoomerang.prefab"));

    [HideInInspector]
    public Transform parentTrans;
    [HideInInspector]
    public Vector3 targetLocation = Vector3.zero;

    private Vector2 originalMoveVector;
    private Vector2 targetVector;

    private float timePercentage;

    private int speedStopwatchID;
    private float moveSpeedLerpTime = 1f;
    private float baseMoveSpeed = 8f;

    private float originalMoveSpeed;

    public float homingBias = 5f;

    private AudioSource spinAudio;

    public override void Start()
    {
        base.Start();
        originalMoveVector = moveVector;
        returningSnapDistance = 1f;

        originalMoveSpeed = moveSpeed;
        speedStopwatchID = ChaosStopwatch.Begin(moveSpeedLerpTime);
    }

    public override void OnBoomerangReturn()
    {
        base.OnBoomerangReturn();
        InitTimers();
    }

    public override void Update()
    {
        base.Update();
        PlayAudio();
    }

    public override void FixedUpdate()
    {
        // A starting speed of 16 gives 12 half a second in.
        moveSpeed = Mathf.Lerp(baseMoveSpeed, originalMoveSpeed, ChaosStopwatch.GetTimePercentage(speedStopwatchID));

        base.FixedUpdate();
        timePercentage = ChaosStopwatch.GetTimePercentage(flyStopwatchID);

        if (boomerangReturning && parentTrans != null)
            targetLocation = parentTrans.position;

        targetVector = (targetLocation - transform.position).normalized;
        // The pull toward the target is homingBias times the step length before renormalising, 0.1
        // for bias 5 at a 0.02 s step. If targetLocation is left at zero, the boomerang homes on
        // the world origin.
        moveVector = (moveVector + targetVector * homingBias * Time.fixedDeltaTime).normalized;
    }

    public override void ForceProjectileToReturn()
    {
        ResetProjectile();
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 0, 0);
        if (spinAudio != null)
            spinAudio.Stop();
    }

    private void PlayAudio()
    {
        // The loop restarts whenever it has finished or never started.
        if (spinAudio == null || !spinAudio.isPlaying)
            spinAudio = SoundManager.PlayAudioWithDistance("FireSpinLoop", null, transform, 24f);
    }
}
