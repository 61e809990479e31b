/// <summary>
/// The last thing that happened to a ConnectionManager's socket; NONE before the first connect.
/// </summary>
public enum NetworkEvent
{
	NONE,
	CONNECTING,
	CONNECTED,
	CONNECTION_FAILED,
	CONNECTION_LOST,
}
