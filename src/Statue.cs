/*
 * On Start, sets the statue, base and floor sprites for one element, taking that element from
 * Level.element when autoSelectElement is true. With randomizeSprite false, the sprites already
 * assigned on the renderers are left as they are.
 */
using UnityEngine;

public class Statue : MonoBehaviour {
    public ElementType element;

    public ElementalSpriteVars statueVars;
    public ElementalSpriteVars baseVars;
    public ElementalSpriteVars floorVars;

    public SpriteRenderer statueRenderer;
    public SpriteRenderer baseRenderer;
    public SpriteRenderer floorRenderer;

    public bool autoSelectElement = true;
    public bool randomizeSprite = true;

    public void Start() {
        if (autoSelectElement == true) {
            element = Level.element;
        }

        if(randomizeSprite == true) {
            statueRenderer.sprite = statueVars.GetElementalSprite(element);
            baseRenderer.sprite = baseVars.GetElementalSprite(element);
            floorRenderer.sprite = floorVars.GetElementalSprite(element);
        }
    }
}
