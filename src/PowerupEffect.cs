/*
 * Drives a power-up particle effect that follows a target transform. Activate sets the target and
 * color and plays the effect, LateUpdate copies the target's position every frame, and the effect
 * deactivates itself once the target is gone.
 */
using UnityEngine;

public class PowerUpEffect : MonoBehaviour
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PowerupEffect.prefab"));
        }
    }

    ParticleSystem partSys;

    public Transform parentTransform;

    void Awake()
    {
        partSys = GetComponent<ParticleSystem>();
        partSys.Stop(true);
    }

    void LateUpdate()
    {
        // LateUpdate runs after the target has moved in Update; a destroyed target compares equal
        // to null here, which ends the effect.
        if (parentTransform != null)
        {
            transform.position = parentTransform.position;
        }
        else
        {
            Deactivate();
        }
    }

    public void Activate(Transform parentTrans, Color color)
    {
        parentTransform = parentTrans;
        partSys.startColor = color;
        gameObject.SetActive(true);
        partSys.Play(true);
    }

    public void Deactivate()
    {
        parentTransform = null;
        partSys.Stop(true);
        gameObject.SetActive(false);
    }
}
