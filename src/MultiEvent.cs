/// <summary>
/// What MultiplayerManager tells its listeners.
/// </summary>
public enum MultiEvent
{
	CONNECTING,
	CONNECTION_SUCCESS,
	CONNECTION_FAILED,
	CONNECTION_LOST,
	LOGIN_FAILED,
	STATUS_CHANGED,
}
