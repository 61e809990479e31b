using UnityEngine;
using MyClasses;

/// <summary>
/// Tagged logging over UnityEngine.Debug. Log and LogFormat print only while MyLogger.ENABLE_LOG is
/// on and the tag is enabled in tagsList; errors always print. Safe to call from socket threads.
/// </summary>
public static class PhoenixDebug
{
	public const string TAG_IAP = "IAP";

	/// <summary>
	/// The enabled tags, comma separated; "*" enables every tag. Empty until Initialise.
	/// </summary>
	public static string tagsList = string.Empty;

	private static readonly object locker = new object();

	public static void Initialise()
	{
		tagsList = "*";
	}

	private static bool IsTagEnabled(string tag)
	{
		if (string.IsNullOrEmpty(tagsList) || tagsList == "*" || string.IsNullOrEmpty(tag))
		{
			return true;
		}
		foreach (string item in tagsList.Split(','))
		{
			if (item.Trim() == tag)
			{
				return true;
			}
		}
		return false;
	}

	private static string Tagged(string tag, string message)
	{
		return string.IsNullOrEmpty(tag) ? message : "[" + tag + "] " + message;
	}

	public static void Log(string message)
	{
		Log(string.Empty, message);
	}

	public static void Log(string tag, string message)
	{
		if (!MyLogger.ENABLE_LOG || !IsTagEnabled(tag))
		{
			return;
		}
		lock (locker)
		{
			Debug.Log(Tagged(tag, message));
		}
	}

	public static void LogFormat(string format, params object[] args)
	{
		Log(string.Empty, string.Format(format, args));
	}

	public static void LogError(string message)
	{
		LogError(string.Empty, message);
	}

	public static void LogError(string tag, string message)
	{
		lock (locker)
		{
			Debug.LogError(Tagged(tag, message));
		}
	}

	public static void LogErrorFormat(string tag, string format, params object[] args)
	{
		LogError(tag, string.Format(format, args));
	}
}
