namespace Phoenix.Output
{
	public enum LOG_LEVEL
	{
		DEBUG,
		INFO,
		WARNING,
		ERROR,
	}
}
