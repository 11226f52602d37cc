// Stand-in for the Unity engine (UnityEngine.UI.Text): plain, draws nothing. Keeps its string, font, size and line spacing.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;
		[SerializeField]
		private Font m_Font;
		[SerializeField]
		private int m_FontSize = 14;
		[SerializeField]
		private float m_LineSpacing = 1f;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; }
		}
	}
}
