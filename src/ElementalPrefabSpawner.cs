/*
 * Spawns one child prefab per variation, matched to an element. The element comes from the Entity
 * on this object, from Level.element when there is none, or is kept as assigned when forceElement
 * is set. Each variation picks the entry with the exact element, falls back to a Neutral entry,
 * and skips the variation when neither exists.
 */
using UnityEngine;

[System.Serializable]
public class ElementalPrefabSpawner : MonoBehaviour {
    public bool SpawnOnStart = true;
    public ElementalPrefabVariation[] variations;

    public Entity parentEntity;

    //looks up entity element
    public ElementType entityElement;
    public bool initialized;

    public bool forceElement;

    public void Start() {
        initialized = false;
        Initialize();

        if(!SpawnOnStart) {
            return;
        }
        SpawnPrefab();
    }

    public void SetElement(ElementType element) {
        entityElement = element;
        SpawnPrefab();
    }

    /// <summary>
    /// With forceElement set, this returns before initialized is set, so the preset element is
    /// never overwritten. If SetElement is called before Start on an unforced spawner, this
    /// replaces the given element.
    /// </summary>
    public void Initialize() {
        parentEntity = GetComponent<Entity>();
        if(forceElement) {
            return;
        }

        if(parentEntity != null) {
            entityElement = parentEntity.element;
        }
        else {
            entityElement = Level.element;
        }
        initialized = true;
    }

    public GameObject GetPrefabForVariation(int varIndex) {
        return variations[varIndex].GetPrefabOfElement(entityElement);
    }

    public void SpawnPrefab() {
        if(!initialized) {
            Initialize();
        }

        for(int i = 0; i < variations.Length; ++i) {
            if(variations[i].prefabs == null || variations[i].prefabs.Length == 0) {
                continue;
            }

            ElementalPrefab curPrefab = variations[i].GetElementalPrefab(entityElement);
            if(curPrefab == null || curPrefab.prefab == null) {
                continue;
            }

            // Parented to this transform and placed at its world position plus the entry's offset.
            Globals.ChaosInst<Transform>(curPrefab.prefab, transform, transform.position + curPrefab.prefabLocalPos);
        }
    }
}

[System.Serializable]
public class ElementalPrefabVariation {
    public string variationName;
    public ElementalPrefab[] prefabs;

    public GameObject GetPrefabOfElement(ElementType element) {
        return GetElementalPrefab(element).prefab;
    }

    /// <summary>
    /// An exact match returns at once; otherwise the last Neutral entry seen is returned, or null.
    /// For example, [Neutral, Fire] asked for Water returns Neutral.
    /// </summary>
    public ElementalPrefab GetElementalPrefab(ElementType element) {
        ElementalPrefab fallbackPrefab = null;
        for(int j = 0; j < prefabs.Length; ++j) {
            if(prefabs[j].element == element) {
                return prefabs[j];
            }
            if(prefabs[j].element == ElementType.Neutral) {
                fallbackPrefab = prefabs[j];
            }
        }
        return fallbackPrefab;
    }
}

[System.Serializable]
public class ElementalPrefab {
    public ElementType element;
    public GameObject prefab;
    public Vector3 prefabLocalPos;
}
