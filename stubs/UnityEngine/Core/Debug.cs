// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to a TextWriter (standard output
// by default; Debug.LogWriter can point elsewhere or be null for silence). Drawing calls draw nothing.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>Where log lines are written; null writes nothing.</summary>
		public static TextWriter LogWriter = Console.Out;
		/// <summary>Raised for every log line (type, text), e.g. for tests that watch errors.</summary>
		public static event Action<LogType, string> LogMessageReceived;

		public static bool isDebugBuild { get { return false; } }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			TextWriter w = LogWriter;
			if (w != null)
			{
				string prefix = type == LogType.Log ? "" : (type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ");
				w.WriteLine(prefix + text);
			}
			if (LogMessageReceived != null) LogMessageReceived(type, text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		// Pauses the editor; a player has no editor, so nothing happens.
		public static void Break() { }
	}
}
