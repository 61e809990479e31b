/// <summary>
/// State of a ConnectionManager's socket.
/// </summary>
public enum NetworkStatus
{
	NONE,
	CONNECTING,
	CONNECTED,
}
