/*
 * Declares the enum LOG_LEVEL in Phoenix.Output; it has no members.
 */
namespace Phoenix.Output
{
	public enum LOG_LEVEL
	{
	}
}
