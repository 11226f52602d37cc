// Stand-in for the Unity engine (UnityEngine.Time): values advanced by EngineHost.RunFrames.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_FixedTime, s_RealtimeSinceStartup;
		internal static int s_FrameCount;
		internal static bool s_InFixedTimeStep;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		public static float time { get { return s_InFixedTimeStep ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
		public static float realtimeSinceStartup { get { return s_RealtimeSinceStartup; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static bool inFixedTimeStep { get { return s_InFixedTimeStep; } }
		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				// Only negative values are refused here; the engine also refuses values above 100.
				if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
				s_TimeScale = value;
			}
		}

		internal static void ResetState()
		{
			s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = s_RealtimeSinceStartup = 0f;
			s_FrameCount = 0;
			s_InFixedTimeStep = false;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}
	}
}
