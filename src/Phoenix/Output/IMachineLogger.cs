namespace Phoenix.Output
{
	/// <summary>
	/// Where the emulated machine reports what happens to it.
	/// </summary>
	public interface IMachineLogger
	{
	}
}
