// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, StaticBatchingUtility): plain, no rendering.
// Renderers keep their material, sorting and enabled flag.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_SharedMaterial;
		Material[] m_SharedMaterials;
		// Points to the renderer that made the per-renderer copy returned by `material`. A weak
		// reference is not remapped by the engine's copying (Instantiate), so a copied renderer
		// makes its own copy on first use, as the engine does.
		WeakReference m_InstanceOwner;
		bool OwnsInstance { get { return m_InstanceOwner != null && ReferenceEquals(m_InstanceOwner.Target, this); } }

		public bool enabled { get; set; } = true;

		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set
			{
				m_SharedMaterial = value;
				m_InstanceOwner = null;
				if (m_SharedMaterials != null && m_SharedMaterials.Length > 0) m_SharedMaterials[0] = value;
			}
		}

		// The renderer's own copy of its shared material, made on first read.
		public Material material
		{
			get
			{
				if (!OwnsInstance)
				{
					Material copy = m_SharedMaterial == null ? new Material() : new Material(m_SharedMaterial);
					if (m_SharedMaterial != null) copy.name = m_SharedMaterial.name + " (Instance)";
					m_SharedMaterial = copy;
					if (m_SharedMaterials != null && m_SharedMaterials.Length > 0) m_SharedMaterials[0] = copy;
					m_InstanceOwner = new WeakReference(this);
				}
				return m_SharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_InstanceOwner = new WeakReference(this);
			}
		}

		// Set: the renderer's own materials, one per submesh; the first is `material`.
		public Material[] materials
		{
			get
			{
				Material first = material;
				if (m_SharedMaterials == null || m_SharedMaterials.Length == 0) return new[] { first };
				return (Material[])m_SharedMaterials.Clone();
			}
			set
			{
				m_SharedMaterials = value == null ? null : (Material[])value.Clone();
				m_SharedMaterial = m_SharedMaterials != null && m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
				m_InstanceOwner = new WeakReference(this);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public static class StaticBatchingUtility
	{
		// Batching only merges draw calls in the engine; nothing is drawn here, so the objects stay as they are.
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}
}
