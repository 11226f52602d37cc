/*
 * Keeps a single overlay object alive across scene loads and exposes its Animator and child
 * "Image" rect through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayEffects : MonoBehaviour
{

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public RectTransform imageTrans;
    private static OverlayEffects instance = null;
    public static OverlayEffects Instance { get { return instance; } }
    void Awake()
    {
        // A later copy destroys itself, so Instance keeps pointing at the first one.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);
        anim = GetComponent<Animator>();
        imageTrans = transform.Find("Image") as RectTransform;

    }
}
