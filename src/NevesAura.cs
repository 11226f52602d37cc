/*
 * Aura effect whose child particle systems are switched together with the object's active state.
 * Create builds it from the lazily loaded prefab at the parent's position, records the player and
 * element, and starts it hidden; SetStatus and Reset both work through the same cached emitter
 * list.
 */
using UnityEngine;

/// <summary>
/// Aura worn by a player while an item set is complete. Created once per holder and then switched
/// on and off with SetStatus; Reset switches it off and clears its particles.
/// </summary>
public class NevesAura : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/NevesAura.prefab");
            }
            return prefab;
        }
    }

    [HideInInspector] public Player parentPlayer;
    [HideInInspector] public ElementType element;

    private ParticleSystem[] emitters;

    public static NevesAura Create(Player givenPlayer, Transform parentTransform, ElementType givenElement)
    {
        NevesAura aura = Globals.ChaosInst<NevesAura>(Prefab, parentTransform, parentTransform != null ? parentTransform.position : null);
        // Instantiation can return null, and then no fields are set and the caller gets null.
        if (aura == null)
        {
            return null;
        }
        aura.parentPlayer = givenPlayer;
        aura.element = givenElement;
        aura.SetStatus(false);
        return aura;
    }

    public void SetStatus(bool givenStatus)
    {
        // The object is activated before Play, since particle systems on an inactive object do not
        // play.
        gameObject.SetActive(givenStatus);
        foreach (ParticleSystem pSys in Emitters)
        {
            if (givenStatus)
            {
                pSys.Play();
            }
            else
            {
                pSys.Stop();
            }
        }
    }

    public void Reset()
    {
        foreach (ParticleSystem pSys in Emitters)
        {
            pSys.Stop();
            // Clear drops particles already out, so a later SetStatus(true) starts fresh.
            pSys.Clear();
        }
        gameObject.SetActive(false);
    }

    private ParticleSystem[] Emitters
    {
        get
        {
            if (emitters == null)
            {
                // Inactive children are included because the aura is usually deactivated when this
                // first runs, as right after Create.
                emitters = GetComponentsInChildren<ParticleSystem>(true);
            }
            return emitters;
        }
    }
}
