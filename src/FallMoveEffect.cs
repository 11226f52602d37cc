/*
 * Follows a transform with a sprite, a light and a trail. Reset detaches it, hides the sprite and
 * light, and destroys it a second later.
 */
using UnityEngine;

public class FallMoveEffect : FollowTransform
{
    static GameObject prefab;

    SpriteRenderer effectSprite;
    Light effectLight;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/FallMoveEffect.prefab");
            }

            return prefab;
        }
    }

    void Awake()
    {
        effectSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        effectLight = transform.Find("Light").GetComponent<Light>();

        // HACK: It doesn't set the sorting layer name for some reason. 
        transform.Find("Trail").GetComponent<TrailRenderer>().sortingLayerName = "UI";
    } // END Awake()

    /// <summary>
    /// The trail renderer is not disabled here, unlike the sprite and light, during the one-second
    /// wait before Destroy.
    /// </summary>
    public void Reset()
    {
        followTransform = null;
        effectSprite.enabled = false;
        effectLight.enabled = false;
        // Cleanup
        Destroy(gameObject, 1f);
    }
}
