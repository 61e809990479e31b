namespace MyClasses
{
	/// <summary>
	/// The switch for debug logging (EnableDebugLog's hidden toggle); PhoenixDebug.Log prints only
	/// while it is on.
	/// </summary>
	public static class MyLogger
	{
		public static bool ENABLE_LOG = false;
	}
}
