/*
 * Drives an overdrive aura and burst on particle systems found under this object, and pulses the
 * outline color of a given sprite material while the aura is on. Initialize sets the transform to
 * follow and the material to pulse. ToggleAura starts or stops the aura and restarts the pulse
 * timer, which Update reads each frame. LateUpdate moves the effect onto the followed transform.
 */
using UnityEngine;

public class OverdriveEffects : MonoBehaviour
{
    //Prefab
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab?? (prefab = ChaosBundle.Get($"Assets/Prefabs/Effects/OverdriveEffects.prefab"));
        }
    }

    //Components
    public Animator anim;
    [HideInInspector]GameObject overdriveAuraObj;
    [HideInInspector]ParticleSystem[] overdriveAuraEmitters;
    [HideInInspector]ParticleSystem overdriveBurstEmitter;

    [HideInInspector]Material parentSpriteMaterial;
    Transform parentTrans;
    Color startColor;
    static Color pulseMinColor = new Color(0.71f, 0.89f, 0.89f, 0.15f);
    static Color pulseMaxColor = new Color(0.71f, 0.89f, 0.89f, 0.65f);

    bool effectActive = false;
    bool pulsingUp;
    float pulseLerpTime;
    float pulseDuration=0.8f;
    int pulseStopwatchID = -1;

    //Functions
    void Awake()
    {
        anim = gameObject.GetComponent<Animator>();
        overdriveAuraObj = transform.Find("OverdriveAura").gameObject;
        // Inactive children are included, so SetStartColor can tint the emitters while the aura
        // object is switched off.
        overdriveAuraEmitters = overdriveAuraObj.transform.GetComponentsInChildren<ParticleSystem>(true);
        overdriveBurstEmitter = transform.Find("OverdriveBurst").GetComponent<ParticleSystem>();
    }

    public void SetStartColor(Color newColor)
    {
        foreach (ParticleSystem emitter in overdriveAuraEmitters)
        {
            emitter.startColor = newColor;
        }
    }

    public void SetFollowTransform(Transform newTrans)
    {
        parentTrans = newTrans;
    }

    public void Initialize(Color newColor, Transform newTrans=null, Material spriteMaterial=null)
    {
        SetFollowTransform(newTrans);
        parentSpriteMaterial = spriteMaterial;
    }
    public void ToggleAura(bool enable=true)
    {
        if (enable)
        {
            overdriveAuraObj.SetActive(true);
            effectActive = true;
            pulsingUp = false;
            // Each enable starts the pulse falling from the bright color toward the faint one,
            // because pulsingUp is false and the lerp uses one minus the elapsed fraction.
            pulseStopwatchID = ChaosStopwatch.Begin(pulseDuration);
        }
        else
        {
            overdriveAuraObj.SetActive(false);
            effectActive = false;
        }
    }

    public void Burst(int particleCount=40, bool local=false, bool activation=true, bool shakeCamera=true)
    {
        // local chooses both the particle simulation space and whether the sound plays with
        // distance from this object; with activation false, no particles are emitted and only the
        // other sound plays.
        overdriveBurstEmitter.simulationSpace = local ? ParticleSystemSimulationSpace.Local : ParticleSystemSimulationSpace.World;
        if (activation)
        {
            overdriveBurstEmitter.Emit(particleCount);
            if (shakeCamera)
            {
                CameraController.ShakeCamera();
            }
            if (local)
            {
                SoundManager.PlayAudioWithDistance("PlayerOverdriveActivate", transform.position);
            }
            else
            {
                SoundManager.PlayAudio("PlayerOverdriveActivate");
            }
        }
        else
        {
            SoundManager.PlayAudio("PlayerOverdrive");
        }
    }

    void Update()
    {
        if (effectActive && parentSpriteMaterial!=null)
        {
            pulseLerpTime = ChaosStopwatch.GetTimePercentage(pulseStopwatchID);
            // Each 0.8-second leg flips direction and restarts the timer, so alpha swings between
            // 0.15 and 0.65; for example, falling with 25% elapsed gives t=0.75 and alpha 0.525.
            if (pulseLerpTime >= 1)
            {
                pulsingUp = !pulsingUp;
                pulseStopwatchID = ChaosStopwatch.Begin(pulseDuration);
            }
            else
            {
                parentSpriteMaterial.SetColor("_OutlineColor",Color.Lerp(pulseMinColor,pulseMaxColor,pulsingUp?pulseLerpTime:1f-pulseLerpTime));
            }
        }
    }

    void LateUpdate()
    {
        // Running in LateUpdate places the effect on the parent after the frame's Update calls
        // have run.
        if (parentTrans != null)
        {
            transform.position = parentTrans.transform.position;
        }
    }
}
