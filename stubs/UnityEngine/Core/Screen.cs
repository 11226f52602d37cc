// Stand-in for the Unity engine (UnityEngine.Screen, Resolution, Cursor, CursorLockMode,
// QualitySettings): a settable window state, no display. As the engine does, the window's size and
// mode last set are kept (a file in the save folder) and are the window's state at the next start.
using System.Collections.Generic;
using System.IO;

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
		static bool s_Loaded;
		const string StateFile = "ScreenManager.txt";
		static readonly int[,] s_Modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 2560, 1440 } };

		public static int width { get { Load(); return s_Width; } }
		public static int height { get { Load(); return s_Height; } }
		public static bool fullScreen { get { Load(); return s_FullScreen; } set { SetResolution(width, height, value); } }
		public static float dpi { get { return 96f; } }

		public static Resolution currentResolution
		{
			get { Load(); return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; }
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
			s_Loaded = true;
			s_Width = width;
			s_Height = height;
			s_FullScreen = fullscreen;
			File.WriteAllText(Path.Combine(Application.persistentDataPath, StateFile), width + " " + height + " " + fullscreen);
		}

		/// <summary>The window state kept from the last run, read once on first use.</summary>
		static void Load()
		{
			if (s_Loaded) return;
			s_Loaded = true;
			string f = Path.Combine(Application.persistentDataPath, StateFile);
			if (!File.Exists(f)) return;
			string[] v = File.ReadAllText(f).Split(' ');
			s_Width = int.Parse(v[0]);
			s_Height = int.Parse(v[1]);
			s_FullScreen = bool.Parse(v[2]);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}

		internal static void ResetState()
		{
			s_Width = 1920; s_Height = 1080; s_FullScreen = true; s_Loaded = false;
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
