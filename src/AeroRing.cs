/*
 * Runs a tornado ring that sits on a parent transform, hits through an Attack and a circle
 * trigger, and removes itself after its lifetime. Init sets the parent and the attack level, and
 * when empowered it also sets faster timers, a wider collider and larger visuals. Start starts the
 * life stopwatch and the opening dust, sound, shake and loop audio. Update ends the ring through
 * Reset once that stopwatch stops, FixedUpdate re-arms the collider on each attack tick, and
 * LateUpdate keeps the ring on the parent.
 */
using System;
using UnityEngine;

public class AeroRing : MonoBehaviour
{
    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab on first access and keeps it in the static field for all later
            // calls.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AeroRing.prefab"));
        }
    }

    public void Init(Transform givenTrans, string givenCat, string givenID, bool givenEmp)
    {
        parentTrans = givenTrans;
        // Empowered rings tick faster than the field defaults: attacks every 0.25s instead of
        // 0.3s, and animation steps every 0.05s instead of 0.075s. They use attack level 2 instead
        // of 1, and the early return skips the plain setup below.
        if (givenEmp)
        {
            animStopwatch.SetDelay(0.05f, false, false);
            atkStopwatch.SetDelay(0.25f, false, false);
            attackCol.radius = 2.5f;
            attack.SetAttackInfo(givenCat, givenID, 2, false);
            spriteRenderer.sprite = largeSprite;
            ringEmitterTrans.localScale = new Vector3(1.5f, 1.5f, 1f);
            ringMainEmitterTrans.localScale = new Vector3(1.25f, 1.25f, 1f);
            ringEmitterEffect.Play(40f, null, effectOverride, null, null);
            return;
        }
        attack.SetAttackInfo(givenCat, givenID, 1, false);
        ringEmitterEffect.Play(20f, null, null, null, null);
    }

    private void Awake()
    {
        // The direction and rotation tables are static, so only the first ring's Awake fills them
        // and later rings reuse them; with maxIndex 6 they hold six evenly spaced entries.
        if (atkVecArr == null)
        {
            atkVecArr = new Vector2[maxIndex];
            atkQuatArr = new Quaternion[maxIndex];
            for (int i = 0; i < maxIndex; i++)
            {
                atkVecArr[i] = Globals.GetCirclePositionVector(maxIndex, i);
                atkQuatArr[i] = Globals.GetRotationQuaternion(atkVecArr[i]);
            }
        }
    }

    private void Start()
    {
        lifeStopwatch.IsRunning = true;
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, -1f, -1f, new Vector3?(transform.position - Vector3.up * 1.5f), default(Vector3?));
        SoundManager.PlayAudioWithDistance("TornadoStart", transform.position, null, 24f, 0.1f, 1f, false);
        CameraController.ShakeCamera(0.25f, false);
        PlayLoopAudio();
    }

    private void Update()
    {
        // Destroy takes effect only at the end of the frame, so this flag stops any more work
        // after Reset has run.
        if (resetQueued)
        {
            return;
        }
        if (!lifeStopwatch.IsRunning)
        {
            Reset();
            return;
        }
        if (!animStopwatch.IsRunning)
        {
            animStopwatch.IsRunning = true;
            currentIndex = (currentIndex + 1) % maxIndex;
        }
        PlayLoopAudio();
    }

    private void FixedUpdate()
    {
        if (resetQueued)
        {
            return;
        }
        if (!atkStopwatch.IsRunning)
        {
            atkStopwatch.IsRunning = true;
            // Turning the trigger off and back on makes Unity report any overlapping colliders as
            // fresh contacts, so targets that stay inside can be hit again on every attack tick.
            attackCol.enabled = false;
            attackCol.enabled = true;
        }
    }

    private void LateUpdate()
    {
        // Runs after the frame's Update calls, so the ring lands where the parent is at the end of
        // the frame; Reset clears parentTrans to stop the following.
        if (parentTrans != null)
        {
            transform.position = parentTrans.position;
        }
    }

    public void Reset()
    {
        if (resetQueued)
        {
            return;
        }
        resetQueued = true;
        parentTrans = null;
        attackCol.gameObject.SetActive(false);
        Vector2 vector = transform.position;
        PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(new int?(5), new Vector3?(vector), null, null, 0f, null, null);
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(new int?(1), new Vector3?(vector), null, new Vector3?(new Vector3(0f, 0f, 33f)), 0f, null, null);
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(new int?(1), new Vector3?(vector), null, new Vector3?(new Vector3(0f, 0f, -33f)), 0f, null, null);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, -1f, -1f, new Vector3?(vector - Vector2.up * 1.5f), default(Vector3?));
        // The closing blast sound plays only when the loop clip is still playing at that moment.
        if (loopAudio != null && loopAudio.isPlaying)
        {
            loopAudio.Stop();
            SoundManager.PlayAudioWithDistance("WindBlastSharp", vector, null, 24f, 0.1f, 1f, false);
        }
        UnityEngine.Object.Destroy(gameObject);
    }

    private void PlayLoopAudio()
    {
        if (audioStopwatch.IsRunning)
        {
            return;
        }
        audioStopwatch.IsRunning = true;
        loopAudio = SoundManager.PlayAudioWithDistance("TornadoLoop", null, transform, 24f, 0.0625f, 1.25f, false);
    }

    private static GameObject prefab;

    public Sprite largeSprite;

    public SpriteRenderer spriteRenderer;

    private static Vector2[] atkVecArr;

    private static Quaternion[] atkQuatArr;

    public Transform ringEmitterTrans;

    public Transform ringMainEmitterTrans;

    public ParticleEffect ringEmitterEffect;

    public Attack attack;

    public CircleCollider2D attackCol;

    private Transform parentTrans;

    private bool resetQueued;

    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(2f);

    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.3f);

    private ChaosQuickStopwatch animStopwatch = new ChaosQuickStopwatch(0.075f);

    private int maxIndex = 6;

    private int currentIndex;

    private AudioSource loopAudio;

    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(1f);

    public static ParticleSystemOverride effectOverride = new ParticleSystemOverride
    {
        startSize = 4.5f
    };
}
