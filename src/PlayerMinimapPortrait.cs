/*
 * Shows a player's portrait on the minimap, tinted from the cape color and following the player's
 * position. Initialize must be called on the instantiated prefab; until it succeeds, the portrait
 * stays where it was spawned.
 */
using UnityEngine;

public class PlayerMinimapPortrait : MonoBehaviour
{
    private static GameObject _prefab;
    public static GameObject Prefab
    {
        get
        {
            // Loaded from the bundle on first use and cached afterwards.
            if (_prefab == null) { _prefab = ChaosBundle.Get("Assets/Prefabs/Player/PlayerMinimapPortrait.prefab"); }
            return _prefab;
        }
    }

    private Transform playerTransform;
    private SpriteRenderer portraitCircleRenderer, portraitHoodRenderer;
    private Vector3 updatedPosition;

    private void Awake()
    {
        portraitCircleRenderer = transform.Find("PortraitCircle").GetComponent<SpriteRenderer>();
        portraitHoodRenderer = transform.Find("PlayerPortraitHood").GetComponent<SpriteRenderer>();
    }

    public void Initialize(Transform playerTrans, Color playerCapeColor)
    {
        // If either renderer is missing, this returns before playerTransform is set, so the
        // portrait never follows the player.
        if (portraitCircleRenderer == null || portraitHoodRenderer == null) { return; }
        // The circle takes 40 percent of each color channel at full alpha, while multiplying the
        // whole color by 1.4 brightens the hood, alpha included.
        portraitCircleRenderer.color = new Color(playerCapeColor.r * 0.4f, playerCapeColor.g * 0.4f, playerCapeColor.b * 0.4f, 1f);
        portraitHoodRenderer.color = playerCapeColor * 1.4f;
        updatedPosition = new Vector3(playerTrans.position.x, playerTrans.position.y, transform.position.z);
        playerTransform = playerTrans;
    }

    private void LateUpdate()
    {
        if (playerTransform == null) { return; }
        // Tracks only x and y, keeping the portrait's own z captured in Initialize.
        updatedPosition.x = playerTransform.position.x;
        updatedPosition.y = playerTransform.position.y;
        transform.position = updatedPosition;
    }
}
