// Stand-in for the Unity engine (UnityEngine.LayerMask): a bit mask of layers, and the project's
// layer table (the engine's built-in layers plus the named user layers the game's code asks for).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private int m_Mask;

		// The engine's project settings are not here: the built-in layers keep their engine numbers and
		// the user layers that the code names by string take the user slots from 8 upwards.
		private static readonly string[] layerNames = BuildLayerNames();

		private static string[] BuildLayerNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			string[] userLayers =
			{
				"Player", "Enemy", "Wall", "LowerWall", "Pit", "Obstacle", "Destructible", "Attack",
				"PlayerDetector", "AllyFloorContact", "EnemyFloorContact", "IgnoreAllyEnemyFloorContact",
				"IgnoreEnemyAllyFloorContact", "IgnoreEnemyFloorContact", "ItemFloorContact", "PreventFall",
				"PreventFallPitCollider", "Minimap"
			};
			for (int i = 0; i < userLayers.Length; i++)
			{
				names[8 + i] = userLayers[i];
			}
			return names;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		/// <summary>The index of the named layer, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			return Array.IndexOf(layerNames, layerName);
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}
	}
}
