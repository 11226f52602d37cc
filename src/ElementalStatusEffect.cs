/*
 * Spawns a one-shot burst tinted by the element's colour and follows a target transform. It stops
 * emitting after its duration and destroys itself a fixed delay later. Start reads element,
 * burstCount and duration only when the object first updates, so values set right after
 * instantiation take effect.
 */
using UnityEngine;

using System.Collections.Generic;

public class ElementalStatusEffect : MonoBehaviour
{
    static GameObject prefab;    

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/ElementalStatusEffect.prefab");
            }

            return prefab;            
        }    
    }

    static Dictionary<ElementType, Color> elementColorDictionary = new Dictionary<ElementType, Color>()
    {
        { ElementType.Neutral, Color.black },
        { ElementType.Chaos, Color.black },
        { ElementType.Fire, new Color(1f, .5f, 0f) },
        { ElementType.Air, Color.white },
        { ElementType.Earth, new Color(.45f, .75f, .5f) },
        { ElementType.Lightning, Color.yellow },
        { ElementType.Water, new Color(.4f, .6f, 1f) }
    };

    public Transform followTrans;

    public ElementType element = ElementType.Neutral;

    [HideInInspector]
    public int burstCount = 200;

    [HideInInspector]
    public float duration = 0.5f;
    float destroyDelay = 1f;

    ParticleSystem particleSys;
    int durationStopwatchID;

    void Awake()
    {
        particleSys = GetComponent<ParticleSystem>();
    }

    void Start ()
    {
        // An element missing from the colour table falls back to the Neutral colour.
        Color elementColor;
        if (!elementColorDictionary.TryGetValue(element, out elementColor))
        {
            elementColor = elementColorDictionary[ElementType.Neutral];
        }
        particleSys.startColor = elementColor;
        particleSys.Emit(burstCount);
        particleSys.Play();

        durationStopwatchID = ChaosStopwatch.Begin(duration);

        // With the defaults, destruction comes at 0.5 + 1 = 1.5 seconds, one second after the
        // duration stopwatch ends.
        Destroy(gameObject, duration + destroyDelay);
	}
	
	void Update ()
    {
        // Polled every frame. Once the stopwatch reports done, Stop halts new emission, and
        // particles already emitted remain until the Destroy scheduled in Start.
        if (ChaosStopwatch.Check(durationStopwatchID))
        {
            particleSys.Stop();
        }
	}

    void LateUpdate()
    {
        // Decouple emitter from parent transform
        if (followTrans != null && transform != null)
        {
            // Runs after other updates, so the burst sits on the target's position for that frame.
            transform.position = followTrans.position;
        }
    } // END LateUpdate()
} // END class
