/*
 * Builds a poison cloud from unit prefabs parented to this object, with the number of units set by
 * radius. Spawn instantiates the container and sets its fields before Start runs. Start or Play
 * then calls InitializeRadius, which spawns the units and gathers their particle systems and
 * lights into arrays. Stop reads those arrays to halt emission, turn off lights and schedule
 * destruction, so it expects InitializeRadius to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoisonCloud : MonoBehaviour
{
    public float radius = 1f;
    public bool spawnOnStart = false;
    public bool destroyOnStop = true;
    /// <summary>
    /// Keeps repeated Stop calls from scheduling Destroy more than once.
    /// </summary>
    bool markedForDestroy = false;
    int cloudCount = 1;

    GameObject[] poisonClouds;
    ParticleSystem[] particleSystems;

    ParticleSystem.MainModule partSysMainMod;
    public bool useAltColor = false;
    Color altColor = new Color32(125, 75, 175, 153);

    Light[] lights;

    static GameObject _unitPrefab;
    public static GameObject UnitPrefab
    {
        get
        {
            if (_unitPrefab == null)
            {
                _unitPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/PoisonCloudUnit.prefab");
            }
            return _unitPrefab;
        }
    }

    static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/PoisonCloud.prefab");
            }
            return _prefab;
        }
    }

    void Start()
    {
        if (!spawnOnStart)
        {
            return;
        }
        InitializeRadius();
    }

    public static PoisonCloud Spawn(Vector3 position, float radius = 1f, bool spawnOnStart = true, bool destroyOnStop = true)
    {
        // Awake runs inside Instantiate but Start runs later, so the fields set below are already
        // in place when Start checks spawnOnStart.
        var poisonCloud = Instantiate(Prefab, position, Quaternion.identity).GetComponent<PoisonCloud>();
        poisonCloud.radius = radius;
        poisonCloud.spawnOnStart = spawnOnStart;
        poisonCloud.destroyOnStop = destroyOnStop;
        return poisonCloud;
    }

    /// <summary>
    /// Above this radius a unit is also placed at the center, in addition to the ring.
    /// </summary>
    float centerCloudThresholdRadius = 2.5f;
    public void Play()
    {
        InitializeRadius();
    }

    public void Stop()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            var pSys = particleSystems[i];
            var emissionMod = pSys.emission;
            emissionMod.enabled = false;
            pSys.Stop();
        }
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].enabled = false;
        }

        if (destroyOnStop && !markedForDestroy)
        {
            markedForDestroy = true;
            // Particles already emitted stay on screen for 2.5 seconds before the object and its
            // child units are destroyed.
            Destroy(gameObject, 2.5f);
        }

    }

    public void InitializeRadius()
    {
        List<GameObject> spawnedCloudList = new List<GameObject>();
        List<ParticleSystem> spawnedCloudParticleSystemList = new List<ParticleSystem>();
        List<Light> spawnedCloudLightList = new List<Light>();

        // Ring size by radius: up to 1 gives 1 unit, up to 2.5 gives 4, and anything larger gives
        // 8. For example, radius 3 places 8 units at ring offsets scaled by 1.8, plus a center
        // unit, 9 in all.
        if (radius <= 1f)
        {
            cloudCount = 1;
        }
        else if (radius <= 2.5f)
        {
            cloudCount = 4;
        }
        else
        {
            cloudCount = 8;
        }

        for (int i = 0; i < cloudCount; i++)
        {
            SpawnPoisonCloud(Globals.GetCirclePositionVector(cloudCount, i) * radius * 0.6f, spawnedCloudList, spawnedCloudParticleSystemList, spawnedCloudLightList);
        }
        if (radius > centerCloudThresholdRadius)
        {
            SpawnPoisonCloud(Vector3.zero, spawnedCloudList, spawnedCloudParticleSystemList, spawnedCloudLightList);
        }

        poisonClouds = spawnedCloudList.ToArray();
        particleSystems = spawnedCloudParticleSystemList.ToArray();
        lights = spawnedCloudLightList.ToArray();
        // Recounted from the spawned units, so the count includes any center unit.
        cloudCount = poisonClouds.Length;

        if (useAltColor)
        {
            for (int i = particleSystems.Length - 1; i >= 0; i--)
            {
                // Only systems whose GameObject name contains CenterEmitter take altColor; all the
                // others keep their prefab colors.
                if (particleSystems[i].name.Contains("CenterEmitter"))
                {
                    partSysMainMod = particleSystems[i].main;
                    partSysMainMod.startColor = altColor;
                }
            }
        }

        // With more than one unit, only the last collected light stays on, with its range set to
        // 1.5 times radius and its intensity scaled by 0.66; radius 2 gives 4 units and one light
        // with range 3.
        if (cloudCount > 1)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                if (i < lights.Length - 1)
                {
                    lights[i].enabled = false;
                }
                else
                {
                    lights[i].range = radius * 1.5f;
                    lights[i].intensity *= 0.66f;
                }
            }
        }

    }

    /// <summary>
    /// The offset is relative to this object's position. Parenting makes the unit move and be
    /// destroyed along with the cloud, and each list is optional and skipped when null.
    /// </summary>
    GameObject SpawnPoisonCloud(Vector3 position, List<GameObject> cloudList = null, List<ParticleSystem> pSysList = null, List<Light> lightList = null)
    {
        var poisonCloud = Instantiate(UnitPrefab, transform.position + position, Quaternion.identity);
        poisonCloud.transform.SetParent(transform);
        cloudList?.Add(poisonCloud);
        pSysList?.AddRange(poisonCloud.GetComponentsInChildren<ParticleSystem>());
        lightList?.AddRange(poisonCloud.GetComponentsInChildren<Light>());
        return poisonCloud;
    }
}
