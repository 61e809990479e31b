/*
 * Runs one online connection and relays its state as MultiEvents. onLoobyResult replaces any old
 * connection and connects to the host and port the lobby gave. sendLogin works only once that
 * connection reports CONNECTED. Each Update compares the connection's netEvent with lastEvent and
 * raises an event only when the value changes. It then handles system messages and logs every
 * other message. Raise hands each event only to listeners that registered for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto.msg_system;

/// <summary>
/// The online session: connects a ConnectionManager to the machine that the lobby names, and each
/// frame turns what happened on the socket into MultiEvents for the listeners that asked for them.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
	/// <summary>
	/// One entry per callback, holding the set of events that callback wants.
	/// </summary>
	private class Listener
	{
		public Action<MultiEvent, object> callback;
		public HashSet<MultiEvent> events = new HashSet<MultiEvent>();
	}

	private static MultiplayerManager instance;

	/// <summary>
	/// Uses the cached instance first, then one found in the scene, and otherwise creates one on a
	/// new object that survives scene loads.
	/// </summary>
	public static MultiplayerManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MultiplayerManager>();
			}
			if (instance == null)
			{
				GameObject go = new GameObject("MultiplayerManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MultiplayerManager>();
			}
			return instance;
		}
	}

	private readonly List<Listener> listeners = new List<Listener>();
	private ConnectionManager connection;
	private LoobyDataResult room;
	private NetworkEvent lastEvent = NetworkEvent.NONE;

	/// <summary>
	/// A null callback is ignored. Registering a callback that is already listed adds the new
	/// events to its set, and repeated events are merged by the HashSet.
	/// </summary>
	public void addListeners(Action<MultiEvent, object> listener, params MultiEvent[] events)
	{
		if (listener == null)
		{
			return;
		}
		Listener entry = listeners.Find(l => l.callback == listener);
		if (entry == null)
		{
			entry = new Listener();
			entry.callback = listener;
			listeners.Add(entry);
		}
		foreach (MultiEvent e in events)
		{
			entry.events.Add(e);
		}
	}

	public void removeListener(Action<MultiEvent, object> listener)
	{
		// Delegate equality decides which entries go, so an equal delegate for the same method and
		// target removes that callback with all its events.
		listeners.RemoveAll(l => l.callback == listener);
	}

	/// <summary>
	/// Connects to the machine of the room that the lobby found or created.
	/// </summary>
	public void onLoobyResult(LoobyDataResult result)
	{
		// The old connection is dropped before the result is checked, so an invalid result leaves
		// no connection at all.
		room = result;
		if (connection != null)
		{
			connection.Disconnect(false);
			connection = null;
		}
		// A null result, an empty host or a port of 0 or less fails at once, with no connection
		// attempt.
		if (result == null || string.IsNullOrEmpty(result.host) || result.port <= 0)
		{
			PhoenixDebug.LogError("MultiPlay", "onLoobyResult - no machine address");
			lastEvent = NetworkEvent.CONNECTION_FAILED;
			Raise(MultiEvent.CONNECTION_FAILED, null);
			return;
		}
		PhoenixDebug.Log("MultiPlay", "onLoobyResult - room " + result.roomId + " on " + result.host + ":" + result.port);
		connection = new ConnectionManager();
		// lastEvent is set here, so Update does not raise CONNECTING a second time when the
		// connection reports it.
		lastEvent = NetworkEvent.CONNECTING;
		Raise(MultiEvent.CONNECTING, result);
		connection.Connect(result.host, result.port);
	}

	/// <summary>
	/// Logs in to the machine, into the room of the last lobby result.
	/// </summary>
	public void sendLogin(string gameCode, int clientVersion)
	{
		if (connection == null || connection.state != NetworkStatus.CONNECTED)
		{
			PhoenixDebug.LogError("MultiPlay", "sendLogin - not connected");
			return;
		}
		Login login = new Login();
		login.gameCode = gameCode;
		login.clientVersion = clientVersion;
		// Without a stored lobby result, the login carries a null room id.
		login.roomId = room != null ? room.roomId : null;
		connection.sendMessage(SocketMessage.GROUP_SYSTEM, SocketMessage.CMD_LOGIN, login);
	}

	void Update()
	{
		if (connection == null)
		{
			return;
		}

		NetworkEvent current = connection.netEvent;
		// Only changes are raised; a change to a value the switch does not list, such as NONE,
		// just updates lastEvent.
		if (current != lastEvent)
		{
			lastEvent = current;
			switch (current)
			{
			case NetworkEvent.CONNECTING:
				Raise(MultiEvent.CONNECTING, room);
				break;
			case NetworkEvent.CONNECTED:
				Raise(MultiEvent.CONNECTION_SUCCESS, room);
				break;
			case NetworkEvent.CONNECTION_FAILED:
				Raise(MultiEvent.CONNECTION_FAILED, null);
				break;
			case NetworkEvent.CONNECTION_LOST:
				Raise(MultiEvent.CONNECTION_LOST, null);
				break;
			}
		}

		// A listener called above may have replaced or dropped the connection through
		// onLoobyResult, so it is checked again.
		if (connection == null)
		{
			return;
		}
		foreach (SocketMessage msg in connection.getRcvPheonixMsgs())
		{
			OnSystemMessage(msg);
		}
		foreach (SocketMessage msg in connection.getRcvMsgs())
		{
			PhoenixDebug.Log("MultiPlay", "message of group " + msg.groupId + " command " + msg.commandId + " ignored");
		}
	}

	private void OnSystemMessage(SocketMessage msg)
	{
		if (msg.message is MachineStatus)
		{
			MachineStatus status = (MachineStatus)msg.message;
			PhoenixDebug.Log("MultiPlay", "machine status " + status.status + " room " + status.roomId);
			Raise(MultiEvent.STATUS_CHANGED, status);
		}
		else if (msg.message is LoginFailed)
		{
			string reason = ((LoginFailed)msg.message).reason;
			PhoenixDebug.Log("MultiPlay", "login failed: " + reason);
			// An empty reason is sent to listeners as null.
			Raise(MultiEvent.LOGIN_FAILED, string.IsNullOrEmpty(reason) ? null : reason);
		}
		else if (msg.message != null || msg.commandId != 0)
		{
			PhoenixDebug.Log("MultiPlay", "system command " + msg.commandId + " ignored");
		}
	}

	private void Raise(MultiEvent e, object data)
	{
		// A listener may remove itself (or others) while the event is handed out.
		foreach (Listener listener in listeners.ToArray())
		{
			if (listeners.Contains(listener) && listener.events.Contains(e))
			{
				listener.callback(e, data);
			}
		}
	}

	void OnDestroy()
	{
		if (connection != null)
		{
			connection.Disconnect(false);
			connection = null;
		}
		// The static reference is cleared only when it points to this object, so destroying a
		// second instance leaves the first one registered.
		if (instance == this)
		{
			instance = null;
		}
	}
}
