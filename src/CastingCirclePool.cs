using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Singleton that hands out casting circles from a pool that grows when every circle is in use.
/// A spawned circle plays the given animation ("Draw", "DrawInsideOut", "Spin"), can be tied to a
/// parent, gets its radius and colour, and with a draw time grows from nothing to its full size
/// over that time.
/// </summary>
public class CastingCirclePool : MonoBehaviour
{
    const string circlePrefabPath = "Assets/Prefabs/Effects/CastingCircle.prefab";
    const int startCount = 20;

    static CastingCirclePool instance;
    public static CastingCirclePool Instance { get { return instance; } }

    static GameObject circlePrefab;
    static List<CastingCircle> circles = new List<CastingCircle>();

    /// <summary>A circle growing in over drawTime seconds from startTime.</summary>
    class GrowingCircle
    {
        public CastingCircle circle;
        public float startTime;
        public float drawTime;
    }

    static List<GrowingCircle> growing = new List<GrowingCircle>();

    //Make singleton, persist throughout entire game
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        Initialize();
        DontDestroyOnLoad(this.gameObject);
    }

    void Initialize()
    {
        circlePrefab = ChaosBundle.Get(circlePrefabPath);
        circles = new List<CastingCircle>();
        growing = new List<GrowingCircle>();
        for (int i = 0; i < startCount; i++)
        {
            CreateCircle();
        }
    }

    CastingCircle CreateCircle()
    {
        GameObject obj;
        if (circlePrefab != null)
        {
            obj = Instantiate(circlePrefab, transform);
        }
        else
        {
            // Without the prefab the circle is built plainly: a sprite and the circle behaviour.
            obj = new GameObject("CastingCircle");
            obj.transform.SetParent(transform);
            obj.AddComponent<SpriteRenderer>();
        }
        CastingCircle circle = obj.GetComponent<CastingCircle>();
        if (circle == null)
        {
            circle = obj.AddComponent<CastingCircle>();
        }
        obj.SetActive(false);
        circles.Add(circle);
        return circle;
    }

    static CastingCircle GetFreeCircle()
    {
        if (instance == null)
        {
            // No pool in the scene yet: one is made on first use.
            new GameObject("CastingCirclePool").AddComponent<CastingCirclePool>();
        }
        circles.RemoveAll(c => c == null);
        foreach (CastingCircle c in circles)
        {
            if (!c.gameObject.activeSelf)
            {
                return c;
            }
        }
        return instance.CreateCircle();
    }

    void Update()
    {
        for (int i = growing.Count - 1; i >= 0; i--)
        {
            GrowingCircle g = growing[i];
            if (g.circle == null || !g.circle.gameObject.activeSelf)
            {
                growing.RemoveAt(i);
                continue;
            }
            float t = Mathf.Clamp01((Time.time - g.startTime) / g.drawTime);
            g.circle.SetScale(t);
            if (t >= 1f)
            {
                growing.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Shows a circle at position playing animName.
    /// followParent: the circle is tied to parentObj and moves with it (unless overridePosition
    /// keeps it where it was put). overrideColor: the circle takes enemyColor (else the default
    /// colour). lifeTime: above 0, the circle goes away by itself after that many seconds.
    /// scaleX: the radius in world units (scaleY, when set, is the same radius for a round circle;
    /// with both 0 the prefab's size stays). areaResizeSpeed: above 0, the time the circle takes
    /// to grow to its full size.
    /// </summary>
    public static CastingCircle Spawn(string animName, Vector3 position, bool followParent = false, GameObject parentObj = null,
        bool overrideColor = true, bool overridePosition = false, float lifeTime = 0f, float scaleX = 0f, float scaleY = 0f,
        Color? enemyColor = null, float areaResizeSpeed = 0f)
    {
        CastingCircle circle = GetFreeCircle();
        circle.transform.position = position;
        circle.gameObject.SetActive(true);

        if (followParent && parentObj != null)
        {
            circle.SetParent(parentObj);
            circle.trackParent = !overridePosition;
        }

        circle.SetColor(overrideColor && enemyColor.HasValue ? enemyColor.Value : CastingCircle.defaultColor);

        float radius = scaleX > 0f ? scaleX : scaleY;
        if (radius > 0f)
        {
            circle.SetUnitSize(radius);
        }

        circle.lifeTime = lifeTime;

        if (areaResizeSpeed > 0f)
        {
            circle.SetScale(0f);
            growing.Add(new GrowingCircle { circle = circle, startTime = Time.time, drawTime = areaResizeSpeed });
        }
        else
        {
            circle.SetScale(1f);
        }

        Animator anim = circle.GetComponent<Animator>();
        if (anim != null && !string.IsNullOrEmpty(animName))
        {
            anim.Play(animName, -1, 0f);
        }

        return circle;
    }
}
