using System;

namespace Phoenix.Output
{
	/// <summary>
	/// Where the emulated machine reports what happens to it.
	/// </summary>
	public interface IMachineLogger
	{
		void Log(Exception e);
		void Log(LOG_LEVEL level, string msg);
	}
}
