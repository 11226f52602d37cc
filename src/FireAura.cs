/*
 * Fire aura that triggers its attack for one frame every 0.5 s. Disable stops its three particle
 * systems and destroys the object one second later.
 */
using UnityEngine;

public class FireAura : MonoBehaviour {

    // Properties
    private static GameObject prefab;
    public static GameObject Prefab {
        get { prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireAura.prefab"); return prefab; }
    }

    public bool enabled;

    // Variables
    private float hitInterval = 0.5f;
    public Attack attack;

    private ChaosQuickStopwatch hitTimer;

    // References
    public ParticleSystem pSys0, pSys1, pSys2;

    public FollowTransform followScript;

    private void Start()
    {
        // The timer is created in Start, so FixedUpdate relies on Start having run first.
        hitTimer = new ChaosQuickStopwatch(hitInterval);
        hitTimer.IsRunning = true;
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;

        // Each system is null-checked, so any of them may be left unassigned; the one-second
        // destroy delay leaves existing particles visible until removal.
        if (pSys0 != null) pSys0.Stop();
        if (pSys1 != null) pSys1.Stop();
        if (pSys2 != null) pSys2.Stop();

        Destroy(gameObject, 1f);
    }

    private void FixedUpdate()
    {
        if (!hitTimer.IsRunning)
        {
            attack.EnableForOneFrame(false);
            hitTimer.IsRunning = true;
        }
    }
}
