/*
 * Keeps an attack effect pinned to followTrans and removes it in two steps: Stop plays the Fade
 * animation once, and Destroy drops the follow target and destroys the object.
 */
using UnityEngine;

public class ChaosDashAttack : MonoBehaviour {
    static GameObject _prefab;
    public static GameObject Prefab {
        get {
            if (_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosDashAttack.prefab");
            }
            return _prefab;
        }
    }

    #region Attributes
    public Animator anim;
    public Attack attack;
    public Transform followTrans;
    #endregion

    /// <summary>
    /// LateUpdate runs after the frame's movement, so the effect sits where the followed transform
    /// ended up.
    /// </summary>
    void LateUpdate() {
        if (followTrans != null) {
            transform.position = followTrans.position;
        }
    }

    #region Destroy and Cleanup
    bool destroyQueued;
    public void Stop() {
        if (destroyQueued) return;

        destroyQueued = true;
        anim.Play("Fade", -1, 0f);
    }

    public void Destroy() {
        followTrans = null;
        if (gameObject != null) {
            // Called with an argument, this resolves to UnityEngine.Object.Destroy and not to this
            // method.
            Destroy(gameObject);
        }
    }
    #endregion
}
