/*
 * Drives a thrown caltrop that spins in flight and activates its attack on landing. Its lifeTime
 * stopwatch starts at landing, and Update destroys it once that stopwatch has stopped. In flight
 * the trail emits at a rate of 14, and on landing this drops to a random 0.75–1.
 */
using UnityEngine;

public class ThrownCaltrop : ThrownItem {
    private static GameObject prefab;
    public static GameObject Prefab {
        get {
            return prefab ??= ChaosBundle.Get("Assets/Prefabs/ThrownItems/ThrownCaltrop.prefab");
        }
    }

    public ParticleSystem effectEmitter;
    [HideInInspector] public ParticleSystem.EmissionModule emissionMod;
    [HideInInspector] public Attack attack;

    //Variables
    public float lifeTime = 1;
    private ChaosQuickStopwatch lifeTimeStopwatch;

    public override void Awake() {
        base.Awake();

        // Floor contact on landing is switched off here, in Awake, before any landing can happen.
        enableFloorContactOnLanding = false;
        attack = transform.Find("Attack").GetComponent<Attack>();

        anim.Play("Spin");
        landedHeight = spriteTrans.localPosition.y;
    }

    public override void Start() {
        base.Start();

        // The attack stays inactive until OnLanding, so the caltrop does no harm in flight.
        attack.gameObject.SetActive(false);
        lifeTimeStopwatch = new ChaosQuickStopwatch(lifeTime);

        emissionMod = effectEmitter.emission;
        emissionMod.rateOverTime = 14;
    }

    public override void Update() {
        //Destroy Self
        if (throwComplete && !lifeTimeStopwatch.IsRunning && gameObject != null)
            Destroy(gameObject);
    }

    public override void OnLanding() {
        base.OnLanding();

        attack.gameObject.SetActive(true);
        lifeTimeStopwatch.IsRunning = true;
        anim.Play("Spawn");

        SoundManager.PlayAudioWithDistance("Thud", transform.position);
        emissionMod.rateOverTime = Random.Range(0.75f, 1f);
    }
}
