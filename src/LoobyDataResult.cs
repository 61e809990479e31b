using System;

/// <summary>
/// The lobby's answer: the multiplayer machine to connect to and the room on it.
/// </summary>
[Serializable]
public class LoobyDataResult
{
	public string host;
	public int port;
	public string roomId;
}
