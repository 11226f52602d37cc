/*
 * Spawns tinted dot sprites from a prefab under one lazily created container; the grid overload
 * maps cells to world space and the timed overload destroys the dot after a delay.
 */
using UnityEngine;

public static class DebugDotCreator 
{
	public static GameObject debugDot = ChaosBundle.Get("Assets/Prefabs/DebugDot.prefab");
	private static Transform debugDotContainer;

	public static void CreateDot(Vector2 position, Color color, float duration) 
	{
		GameObject.Destroy(CreateDot(position, color), duration); 
	}

	public static GameObject CreateDot(IntVec2 position, Color color)
	{
		// Column becomes x and negated row becomes y, centered in the cell: (2,3) gives (3.5,
		// -2.5).
		return CreateDot(new Vector2(position.y + 0.5f, -(position.x + 0.5f)), color); 
	}

	public static GameObject CreateDot(Vector2 worldPosition, Color color)
	{
		SpriteRenderer sr = GameObject.Instantiate<GameObject> (debugDot, new Vector2(worldPosition.x, worldPosition.y), Quaternion.identity).GetComponent<SpriteRenderer>();
		if (debugDotContainer == null) debugDotContainer = new GameObject("DebugDotContainer").transform;
		sr.gameObject.transform.SetParent(debugDotContainer);
		sr.color = color;
		return sr.gameObject;
	}
}
