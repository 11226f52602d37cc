using UnityEngine;

/// <summary>
/// A streak effect for the water, constistently flows upwards.
/// </summary>
public class WaterStreakEffect : MonoBehaviour
{
    //Static Prefab Access
    private static GameObject _prefab;
    public static GameObject Prefab {
        get {
            //We use a normal getter rather then a static monobehaviour preload because this ones fairly rare and only one instance is used at a time.
            if(_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Water/WaterStreakEffect.prefab");
            }
            return _prefab;
        }
    }

    //Level Objects
    public Transform targetTrans; //What are we tracking?
    public Animator anim; //Our animator

    //State
    public bool active;
    [HideInInspector]public float moveSpeed = 32; //Speed we move at

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Enable this instance.
    /// </summary>
    /// <param name="targetTrans">Target trans.</param>
    public void Initialize(Transform targetTrans = null)
    {
        // Each activation restarts from the parent's origin.
        transform.localPosition = Vector3.zero;
        this.targetTrans = targetTrans;
        active = true;
        // Picks Streak1 or Streak0 about evenly and starts at a random normalized time, so streaks
        // don't play in step.
        anim.Play("Streak" + (Random.value > 0.5f ? "1" : "0"), -1, Random.value);
    }

    /// <summary>
    /// Disables this instance.
    /// </summary>
    public void Disable()
    {
        anim.Play("Hidden");
        active = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(!active) {
            return;
        }
        transform.localPosition += Vector3.up*moveSpeed * Time.deltaTime;
        // Uses <= so overshooting still hides it; at 32 units per second and 60 fps one step is
        // about 0.53, far past 0.15.
        if(targetTrans != null && (targetTrans.localPosition.y-transform.localPosition.y) <= .15f) {
            Disable();
            return;
        }
    }
}
