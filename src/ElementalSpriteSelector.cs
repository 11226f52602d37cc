/*
 * Sets the sprite on each variation's SpriteRenderer to match an element. The element is resolved
 * the same way as in ElementalPrefabSpawner: from the Entity on this object, from Level.element,
 * or kept when forceElement is set. Each variation takes the entry with the exact element, falls
 * back to Neutral, and is left untouched when neither exists.
 */
using UnityEngine;

[System.Serializable]
public class ElementalSpriteSelector : MonoBehaviour {
    public bool AssignSpriteOnStart = true;
    public ElementalSpriteVariation[] variations;
    
    public Entity parentEntity;

    //looks up entity element
    public ElementType entityElement;
    public bool initialized;

    public bool forceElement;

    public void Start() {
        initialized = false;
        Initialize();

        if(!AssignSpriteOnStart) {
            return;
        }
        AssignSprite();
    }

    public void SetElement(ElementType element) {
        entityElement = element;
        AssignSprite();
    }

    public void Initialize() {
        parentEntity = GetComponent<Entity>();
        // A forced element leaves initialized false, so AssignSprite runs this again each time,
        // but the early return keeps the preset element.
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

    public Sprite GetSpriteForVariation(int varIndex) {
        return variations[varIndex].GetSpriteOfElement(entityElement);
    }

    public void AssignSprite() {
        if(!initialized) {
            Initialize();
        }

        for(int i = 0; i < variations.Length; ++i) {
            // Variations without an object or renderer are skipped rather than throwing.
            if(variations[i].spriteObject == null || variations[i].spriteRenderer == null) {
                continue;
            }

            ElementalSprite curSprite = variations[i].GetElementalSprite(entityElement);
            if(curSprite == null) {
                continue;
            }

            variations[i].spriteRenderer.sprite = curSprite.sprite;
            // A zero offset leaves the renderer where it already is, so only non-zero offsets move
            // it.
            if(curSprite.spriteLocalPos != Vector3.zero) {
                variations[i].spriteRenderer.transform.localPosition = curSprite.spriteLocalPos;
            }
        }
    }
}

[System.Serializable]
public class ElementalSpriteVariation {
    public GameObject spriteObject;
    public ElementalSprite[] sprites;

    SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Found on spriteObject on first access and cached after that.
    /// </summary>
    public SpriteRenderer spriteRenderer {
        get {
            if(_spriteRenderer == null) {
                _spriteRenderer = spriteObject.GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public Sprite GetSpriteOfElement(ElementType element) {
        return GetElementalSprite(element).sprite;
    }

    /// <summary>
    /// An exact element match wins; otherwise the last Neutral entry is returned, or null.
    /// </summary>
    public ElementalSprite GetElementalSprite(ElementType element) {
        ElementalSprite fallbackSprite = null;
        for(int j = 0; j < sprites.Length; ++j) {
            if(sprites[j].element == element) {
                return sprites[j];
            }
            if(sprites[j].element == ElementType.Neutral) {
                fallbackSprite = sprites[j];
            }
        }
        return fallbackSprite;
    }
}

[System.Serializable]
public class ElementalSprite {
    public ElementType element;
    public Sprite sprite;
    public Vector3 spriteLocalPos;
}
