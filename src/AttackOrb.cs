/*
 * Keeps an attack orb circling a transform through Movement, starting from the direction between
 * them, and destroys the orb as soon as that transform is gone.
 */
using UnityEngine;

public class AttackOrb : MonoBehaviour
{
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AttackOrb.prefab")); }
    }

    private static GameObject prefab;

    [HideInInspector]
    public bool allowOrbit = true;
    private bool isDead;

    private Rigidbody2D rigidbody2D;
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public Movement movement;
    [HideInInspector]
    public Transform orbitTrans;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        movement = GetComponent<Movement>();
    }

    private void Start()
    {
        if (orbitTrans != null)
        {
            movement.InitOrbitAngle((orbitTrans.position - transform.position).normalized);
        }
    }

    void Update()
    {
        if (isDead == true)
        {
            return;
        }

        // Copied every frame, so a change to allowOrbit takes effect on the next Update.
        movement.orbit = allowOrbit;
        // Unity's null check also catches a destroyed transform, so the orb goes when its anchor
        // is destroyed.
        if (orbitTrans == null)
        {
            DestroyAttackOrb();
            return;
        }

        movement.OrbitTarget(orbitTrans.position);
    }

    public void DestroyAttackOrb()
    {
        isDead = true;
        GameObject.Destroy(this.gameObject);
    }
}
