// Stand-in for the Unity engine (UnityEngine.Font): plain, a font asset known by name; no glyphs.
// Its material carries a blank font texture, as a loaded font's does.
namespace UnityEngine
{
	public class Font : Object
	{
		private Material m_Material;

		public Font() { }

		public Font(string name)
		{
			this.name = name;
		}

		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material(Shader.Find("UI/Default Font"));
					m_Material.name = "Font Material";
					Texture2D texture = new Texture2D(0, 0);
					texture.name = "Font Texture";
					m_Material.mainTexture = texture;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
	}
}
