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
		public static void LogWarning(object message) { EngineHost.AddLog("[Warning] " + S(message)); }
		public static void LogError(object message) { EngineHost.AddLog("[Error] " + S(message)); }
		public static void LogException(Exception exception) { EngineHost.AddLog("[Exception] " + exception); }
		/// <summary>
		/// The context object is ignored here. Unity uses it to point at the object in the editor
		/// console.
		/// </summary>
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	public static class Time
	{
		public static float time { get { return EngineHost.s_Time; } }
		public static float deltaTime { get { return EngineHost.s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return EngineHost.s_UnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return EngineHost.s_Realtime; } }
		public static int frameCount { get { return EngineHost.s_FrameCount; } }
	}
}
