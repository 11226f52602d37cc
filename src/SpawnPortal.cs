/*
 * Plays a one-shot spawn portal effect at a given place and colour, then hides itself until the
 * next Spawn. The prefab is loaded from the bundle on first access and cached in a static field.
 * Start calls Reset, so a new instance is hidden until Spawn positions, scales and tints it,
 * activates it, and plays the animation from the start with a sound and optional camera shake.
 * Update calls Reset again once the AnimPlayed(1) extension returns true.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class SpawnPortal : MonoBehaviour {
    public static readonly string prefabPath = "Assets/Prefabs/Environment/SpawnPortal.prefab";
    static GameObject prefab;
    /// <summary>
    /// The bundle load happens only while the cached field is null, so later accesses reuse the
    /// same prefab.
    /// </summary>
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get(prefabPath));

    public static Color enemyColor = new Color(1f, 0f, 0f, 1f);
    public static Color allyColor = new Color(0f, 1f, 1f, 1f);

    Animator anim;
    SpriteRenderer portalSprite;
    Light portalLight;

    ParticleSystem partEmitter;
    ParticleSystem waveEmitter;
    ParticleSystem closeEmitter;

    public Color portalColor = Color.white;
    private Color tempColor;

    void Start() {
        Reset();
    }

    private void Awake() {
        anim = GetComponent<Animator>();
        portalSprite = transform.Find("SpawnPortalSprite").GetComponent<SpriteRenderer>();
        portalLight = transform.Find("SpawnPortalLight").GetComponent<Light>();

        Transform partRoot = transform.Find("PortalParticles");
        partEmitter = partRoot.Find("ParticleEmitter").GetComponent<ParticleSystem>();
        waveEmitter = partRoot.Find("WaveEmitter").GetComponent<ParticleSystem>();
        closeEmitter = partRoot.Find("CloseEmitter").GetComponent<ParticleSystem>();
    }

    private void Update() {
        if(anim.AnimPlayed(1) == true) {
            Reset();
        }
    }

    /// <summary>
    /// Only the sprite gets alpha 0.9; enemyColor, for example, becomes (1, 0, 0, 0.9) while the
    /// light and particles keep full alpha. The shared tempColor field is overwritten on each call.
    /// </summary>
    Color GetSpriteColor(Color color) {
        tempColor = color;
        tempColor.a = 0.9f;
        return tempColor;
    }

    public void Spawn(Vector3 location, Color? color = null, float scale = 1, bool shakeCamera = true) {
        transform.position = location;
        transform.localScale = Vector3.one * scale;
        // A null color means white.
        portalColor = color.HasValue ? color.Value : Color.white;

        portalSprite.color = GetSpriteColor(portalColor);
        portalLight.color = portalColor;

        partEmitter.startColor = portalColor;
        waveEmitter.startColor = portalColor;
        closeEmitter.startColor = portalColor;

        gameObject.SetActive(true);
        // Layer -1 with normalized time 0 restarts the state from its beginning even if it was
        // already playing.
        anim.Play("SpawnPortal", -1, 0);
        SoundManager.PlayAudioWithDistance("Teleport", (Vector2)transform.position, null, 24f);

        if (shakeCamera == true) {
            CameraController.ShakeCamera(0.1f);
        }
    }

    public void Reset() {
        // Normalized time 1 puts the animation at its end before the object is deactivated.
        anim.Play("SpawnPortal", -1, 1);
        gameObject.SetActive(false);
    }
}
