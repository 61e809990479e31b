// Stand-in for Unity's UnityEngine.Debug and Time: log lines go to the console and to EngineHost.Log;
// Time reads the clock that EngineHost.Frame advances.
using System;
using System.Globalization;

namespace UnityEngine
{

	public static class Debug
	{
		static string S(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { EngineHost.AddLog(S(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { EngineHost.AddLog("[Warning] " + S(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { EngineHost.AddLog("[Error] " + S(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { EngineHost.AddLog("[Exception] " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogAssertion(object message) { EngineHost.AddLog("[Assert] " + S(message)); }
		public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
		public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
	}

	public static class Time
	{
		public static float time { get { return EngineHost.s_Time; } }
		public static float deltaTime { get { return EngineHost.s_DeltaTime; } }
		public static float unscaledTime { get { return EngineHost.s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return EngineHost.s_UnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return EngineHost.s_Realtime; } }
		public static int frameCount { get { return EngineHost.s_FrameCount; } }
		public static float timeScale
		{
			get { return EngineHost.s_TimeScale; }
			set { EngineHost.s_TimeScale = Math.Max(0f, value); }
		}
	}
}
