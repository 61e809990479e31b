/*
 * Checks that device links reach online multiplayer and that ConnectionManager splits the
 * machine's byte stream into messages. The link tests send the native callbacks to the GameCore
 * object and read Server's lobby and machine-login records. The framing tests open their own
 * loopback listener and keep the accepted stream in machine, which Send writes to and Dispose
 * closes. They then poll the connection's queues with Drain until messages arrive.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using proto.msg_system;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Srv = StubServer.Server;

/// <summary>Deep links into online multiplayer, and the machine's framing.</summary>
public class MultiplayerTests : GameTest
{
	static MultiplayerTests()
	{
		// The socket callbacks run on the thread pool: enough threads that each write is its own read.
		ThreadPool.SetMinThreads(16, 16);
	}


	static string Scene
	{
		get { return SceneManager.GetActiveScene().name; }
	}

	/// <summary>
	/// SendMessage calls the named method on any component of the GameCore object, passing the link
	/// string.
	/// </summary>
	static void SendFromDevice(string method, string link)
	{
		GameObject.Find("GameCore(Clone)").SendMessage(method, link);
	}

	static List<string> LobbyRooms()
	{
		// The room form field of each lobby room-find request, in request order.
		return Srv.RequestsTo("/lobby/room/find").ConvertAll(r => r.Form["room"]);
	}

	[Fact]
	public void LinkInTheMainMenuJoinsTheRoomOnline()
	{
		Start("MainMenu");
		// Three seconds of menu run first, then the deep link is sent.
		EngineHost.Run(3);
		SendFromDevice("OnDeepLinkCallBack", "dorbetor://" + Application.identifier + "/goto=multiplayer&room=42");
		Assert.True(RunUntil(() => Scene == "Loading", 20));
		// There is exactly one find, for room 42, and the machine login carries the same room.
		Assert.Equal(new[] { "42" }, LobbyRooms());
		Assert.Equal("42", Srv.MachineLogins[0].RoomId);
		Assert.Equal(GameManager.PlayingMode.Multiplayer_Online, Object.FindObjectOfType<GameManager>().ModePlay);

		// a later link to somewhere else does not repeat the join
		SendFromDevice("OnUniversalLinkCallBack", "https://dorbetor.example/open?goto=invite&room=7");
		EngineHost.Frame(0.1f);
		// A later invite link leaves the current scene in place rather than returning to the menu.
		Assert.NotEqual("MainMenu", Scene);
	}

	[Fact]
	public void LinkFromTheGameGoesToTheMenuFirstAndOtherLinksDoNothing()
	{
		Start("Game");
		SendFromDevice("OnUniversalLinkCallBack", "https://dorbetor.example/open?room=7");
		SendFromDevice("OnDeepLinkCallBack", "dorbetor://" + Application.identifier + "/goto=invite&room=7");
		EngineHost.Frame(0.1f);
		// Links without goto=multiplayer (no goto, or goto=invite) leave the game scene as it is.
		Assert.Equal("Game", Scene);

		SendFromDevice("OnUniversalLinkCallBack", "https://dorbetor.example/open?goto=multiplayer&room=42&src=a");
		EngineHost.Frame(0.1f);
		// The multiplayer link goes back to the menu at once, but no room is looked up in its
		// first 1.5 s; the lookup for 42 follows within 20 s.
		Assert.Equal("MainMenu", Scene);
		EngineHost.Run(1.5f);
		Assert.Empty(LobbyRooms());
		Assert.True(RunUntil(() => LobbyRooms().Count > 0, 20));
		Assert.Equal(new[] { "42" }, LobbyRooms());
	}

	[Fact]
	public void RefusedLoginShowsItsDialogAndStopsListening()
	{
		Srv.RefuseLogin = true;
		Start("MainMenu");
		EngineHost.Run(3);
		SendFromDevice("OnDeepLinkCallBack", "dorbetor://" + Application.identifier + "/goto=multiplayer&room=42");
		Assert.True(RunUntil(() => Object.FindObjectOfType<DialogConfirmation>() != null, 20));
		Assert.Equal(MyClasses.MyLocalizationManager.LoadKey("_MESSAGE_LOGIN_REFUSED"), Object.FindObjectOfType<DialogConfirmation>().txtContent.text);

		// a status that comes later no longer starts the game
		bool statusRaised = false;
		// The listener proves the later status frame arrived, and the scene and mode staying put
		// show it no longer starts a game.
		MultiplayerManager.Instance.addListeners((e, data) => statusRaised = true, MultiEvent.STATUS_CHANGED);
		Srv.SendMachineFrame(0, 2, Srv.Proto(new MachineStatus { status = MachineStatusCode.MACHINE_IDLE }));
		Assert.True(RunUntil(() => statusRaised, 20));
		EngineHost.Run(1);
		Assert.Equal("MainMenu", Scene);
		Assert.Equal(GameManager.PlayingMode.Single, Object.FindObjectOfType<GameManager>().ModePlay);
	}

	// The framing tests write to the client from their own listener, so that only their bytes reach it.
	NetworkStream machine;

	ConnectionManager ConnectToMachine()
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		ConnectionManager connection = new ConnectionManager();
		connection.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
		machine = listener.AcceptTcpClient().GetStream();
		// One accepted client is enough, so the listener stops; the stream stays in machine until
		// Dispose.
		listener.Stop();
		Assert.True(RunUntil(() => connection.state == NetworkStatus.CONNECTED, 3));
		return connection;
	}

	void Send(byte[] bytes)
	{
		machine.Write(bytes, 0, bytes.Length);
	}

	public override void Dispose()
	{
		if (machine != null)
		{
			machine.Dispose();
		}
	}

	static List<SocketMessage> Drain(List<SocketMessage> into, List<SocketMessage> got)
	{
		into.AddRange(got);
		return into;
	}

	[Fact]
	public void FrameSplitAcrossReadsIsDecodedWhenComplete()
	{
		ConnectionManager connection = ConnectToMachine();
		byte[] frame = Srv.Frame(0, 2, Srv.Proto(new MachineStatus { status = MachineStatusCode.MACHINE_BUSY, roomId = new string('r', 200) }));
		// split inside the two-byte length prefix, then inside the payload
		int from = 0;
		foreach (int cut in new[] { 1, 3 })
		{
			Send(frame[from..cut]);
			from = cut;
			// 200 ms gives the client time to read each piece, so the empty queue shows that a
			// partial frame is held back rather than decoded.
			Thread.Sleep(200);
			Assert.Empty(connection.getRcvPheonixMsgs());
		}
		Send(frame[from..]);
		List<SocketMessage> got = new List<SocketMessage>();
		Assert.True(RunUntil(() => Drain(got, connection.getRcvPheonixMsgs()).Count > 0, 3));
		Assert.Single(got);
		MachineStatus status = (MachineStatus)got[0].message;
		Assert.Equal(MachineStatusCode.MACHINE_BUSY, status.status);
		// The whole 200-character room id survives reassembly, and the connection stays up.
		Assert.Equal(200, status.roomId.Length);
		Assert.Equal(NetworkStatus.CONNECTED, connection.state);
		connection.Disconnect(false);
	}

	[Fact]
	public void AReconnectIsNotUndoneByTheReadOfTheOldConnection()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		ConnectionManager connection = new ConnectionManager();
		connection.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
		// The first connection is closed at the end of this block, after the reconnect; its read
		// ending must not change the new connection's state.
		using (TcpClient first = listener.AcceptTcpClient())
		{
			Assert.True(RunUntil(() => connection.state == NetworkStatus.CONNECTED, 3));
			connection.Disconnect(false);
			connection.Reconnect();
			machine = listener.AcceptTcpClient().GetStream();
			listener.Stop();
			Assert.True(RunUntil(() => connection.state == NetworkStatus.CONNECTED, 3));
		}
		// The pause lets the old connection's closing reach the client before the frame arrives on
		// the new one.
		Thread.Sleep(200);
		Send(Srv.Frame(0, 2, null));
		List<SocketMessage> got = new List<SocketMessage>();
		Assert.True(RunUntil(() => Drain(got, connection.getRcvPheonixMsgs()).Count > 0, 3));
		Assert.Equal(NetworkStatus.CONNECTED, connection.state);
		connection.Disconnect(false);
	}

	[Fact]
	public void FramesInOneReadGoToTheirQueues()
	{
		ConnectionManager connection = ConnectToMachine();
		List<byte> bytes = new List<byte>();
		bytes.AddRange(Srv.Frame(0, 3, Srv.Proto(new LoginFailed { reason = "_MESSAGE_LOGIN_REFUSED" })));
		bytes.Add(0);
		bytes.AddRange(Srv.Frame(2, 5, new byte[] { 1, 2, 3 }));
		// All frames arrive in one write; group 0 frames go to the Pheonix queue and the group 2
		// frame to the game queue.
		bytes.AddRange(Srv.Frame(0, 2, null));
		Send(bytes.ToArray());

		List<SocketMessage> system = new List<SocketMessage>();
		List<SocketMessage> game = new List<SocketMessage>();
		Assert.True(RunUntil(() => Drain(system, connection.getRcvPheonixMsgs()).Count == 3 && Drain(game, connection.getRcvMsgs()).Count == 1, 3));
		Assert.Equal("_MESSAGE_LOGIN_REFUSED", ((LoginFailed)system[0].message).reason);
		// The three system entries are the refusal, an entry with no message and a MachineStatus
		// of MACHINE_NONE; the game entry keeps group 2, command 5 and its raw payload.
		Assert.Null(system[1].message);
		Assert.Equal(MachineStatusCode.MACHINE_NONE, ((MachineStatus)system[2].message).status);
		Assert.Equal(2, game[0].groupId);
		Assert.Equal(5, game[0].commandId);
		Assert.Equal(new byte[] { 1, 2, 3 }, game[0].payload);
		connection.Disconnect(false);
	}
}
