// Stands in for the Unity engine's UnityEngine.Debug: the log calls write to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// A settable field that always starts true, where Unity's is a read-only property telling
		/// whether the build is a development build.
		/// </summary>
		public static bool isDebugBuild = true;

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }

		static void Write(string prefix, object message)
		{
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
