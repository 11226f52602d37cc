/*
 * Caches the Attack on the child named "Attack"; Awake throws if that child is missing.
 */
using UnityEngine;
public class FlameSwing : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameSwing.prefab"));

	[HideInInspector]
	public Attack attack;
    private void Awake()
    {
        attack = transform.Find("Attack").GetComponent<Attack>();
    }
}
