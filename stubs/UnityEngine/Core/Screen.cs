// Stand-in for the Unity engine (UnityEngine.Screen, Resolution, Cursor, CursorLockMode,
// QualitySettings): a settable window state, no display.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static int s_Width = 1920, s_Height = 1080;
		static bool s_FullScreen = true;
		static readonly int[,] s_Modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 2560, 1440 } };

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }
		public static float dpi { get { return 96f; } }

		public static Resolution currentResolution
		{
			get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; }
		}

		/// <summary>The modes the (absent) display offers, smallest first, as the engine lists them.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				List<Resolution> list = new List<Resolution>();
				for (int i = 0; i < s_Modes.GetLength(0); i++)
					list.Add(new Resolution { width = s_Modes[i, 0], height = s_Modes[i, 1], refreshRate = 60 });
				return list.ToArray();
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			s_FullScreen = fullscreen;
		}
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}

		internal static void ResetState()
		{
			s_Width = 1920; s_Height = 1080; s_FullScreen = true;
		}
	}

	public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		internal static void ResetState() { visible = true; lockState = CursorLockMode.None; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
