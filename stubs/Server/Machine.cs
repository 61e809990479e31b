// Stand-in for the maker's multiplayer machine: a TCP server speaking ConnectionManager's framing
// (Base128 length L = 1 + payload, one tag byte = group << 4 | command, a protobuf payload). Group 0 is the
// system group: LOGIN (1) is answered with MACHINE_STATUS (2) or LOGIN_FAILED (3). Every frame is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;

namespace StubServer
{
	/// <summary>LOGIN payload (client to machine). Same field numbers as the game's contract.</summary>
	[ProtoContract]
	public class MachineLogin
	{
		[ProtoMember(1)] public string GameCode;
		[ProtoMember(2)] public int ClientVersion;
		[ProtoMember(3)] public string RoomId;
	}

	/// <summary>MACHINE_STATUS payload: proto.msg_system.MachineStatus (status is MachineStatusCode).</summary>
	[ProtoContract]
	public class MachineStatusReply
	{
		[ProtoMember(1)] public int Status;
		[ProtoMember(2)] public string RoomId;
	}

	/// <summary>LOGIN_FAILED payload: the reason is a localization key.</summary>
	[ProtoContract]
	public class MachineLoginFailed
	{
		[ProtoMember(1)] public string Reason;
	}

	public static partial class Server
	{
		public const int GroupSystem = 0;
		public const int CmdLogin = 1;
		public const int CmdMachineStatus = 2;
		public const int CmdLoginFailed = 3;
		public const int MachineIdle = 1;

		/// <summary>The machine answers a login with LOGIN_FAILED (reason RefuseReason).</summary>
		public static bool RefuseLogin;
		public static string RefuseReason;

		static readonly List<MachineLogin> machineLogins = new List<MachineLogin>();
		static readonly List<TcpClient> machineClients = new List<TcpClient>();

		static void ResetMachineSettings()
		{
			RefuseLogin = false;
			RefuseReason = "_MESSAGE_LOGIN_REFUSED";
		}

		static void ResetMachine()
		{
			machineLogins.Clear();
		}

		public static List<MachineLogin> MachineLogins { get { lock (sync) return new List<MachineLogin>(machineLogins); } }

		/// <summary>A frame as ConnectionManager reads it: varint(1 + payload length), tag, payload.</summary>
		public static byte[] Frame(int group, int command, byte[] payload)
		{
			payload = payload ?? new byte[0];
			var ms = new MemoryStream();
			uint len = (uint)(1 + payload.Length);
			while (len >= 0x80)
			{
				ms.WriteByte((byte)(len | 0x80));
				len >>= 7;
			}
			ms.WriteByte((byte)len);
			ms.WriteByte((byte)((group << 4) | (command & 0x0F)));
			ms.Write(payload, 0, payload.Length);
			return ms.ToArray();
		}

		public static byte[] Proto<T>(T message)
		{
			var ms = new MemoryStream();
			Serializer.Serialize(ms, message);
			return ms.ToArray();
		}

		public static void SendMachineFrame(int group, int command, byte[] payload)
		{
			foreach (TcpClient c in MachineClientList()) SendFrame(c, group, command, payload);
		}

		static List<TcpClient> MachineClientList()
		{
			lock (sync) return new List<TcpClient>(machineClients);
		}

		static void CloseMachineClients()
		{
			foreach (TcpClient c in MachineClientList())
			{
				try { c.Close(); } catch (Exception) { }
			}
			lock (sync) machineClients.Clear();
		}

		static async Task AcceptMachine(TcpListener listener, CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(token); }
				catch (Exception) { return; }
				lock (sync) machineClients.Add(client);
				Log("[machine] client connected");
				// Its own thread: a connection blocks on reads and must not hold up the thread pool.
				new Thread(() => ServeMachine(client)) { IsBackground = true }.Start();
			}
		}

		static void ServeMachine(TcpClient client)
		{
			var pending = new List<byte>();
			var buf = new byte[4096];
			try
			{
				NetworkStream s = client.GetStream();
				while (true)
				{
					int n = s.Read(buf, 0, buf.Length);
					if (n <= 0) break;
					for (int i = 0; i < n; i++) pending.Add(buf[i]);
					while (true)
					{
						int len, prefix;
						if (!TryVarint(pending, out len, out prefix) || pending.Count < prefix + len) break;
						byte[] frame = pending.GetRange(prefix, len).ToArray();
						pending.RemoveRange(0, prefix + len);
						OnFrame(client, frame);
					}
				}
			}
			catch (Exception e)
			{
				Log("[machine] connection ended: " + e.Message);
			}
			finally
			{
				lock (sync) machineClients.Remove(client);
				try { client.Close(); } catch (Exception) { }
				Log("[machine] client disconnected");
			}
		}

		static bool TryVarint(List<byte> data, out int value, out int used)
		{
			value = 0;
			used = 0;
			int shift = 0;
			while (used < data.Count && used < 5)
			{
				byte b = data[used++];
				value |= (b & 0x7F) << shift;
				if ((b & 0x80) == 0) return true;
				shift += 7;
			}
			if (used >= 5) throw new InvalidDataException("bad length prefix");
			return false;
		}

		static void OnFrame(TcpClient client, byte[] frame)
		{
			if (frame.Length == 0)
			{
				Record(true, "empty frame");
				return;
			}
			int group = frame[0] >> 4, command = frame[0] & 0x0F;
			byte[] payload = new byte[frame.Length - 1];
			Array.Copy(frame, 1, payload, 0, payload.Length);

			if (group == GroupSystem && command == CmdLogin)
			{
				MachineLogin login = Serializer.Deserialize<MachineLogin>(new MemoryStream(payload));
				Record(true, "LOGIN gameCode=" + login.GameCode + " clientVersion=" + login.ClientVersion + " room=" + login.RoomId);
				lock (sync) machineLogins.Add(login);
				if (RefuseLogin || string.IsNullOrEmpty(login.GameCode))
				{
					var failed = new MachineLoginFailed { Reason = RefuseReason };
					SendFrame(client, GroupSystem, CmdLoginFailed, Proto(failed));
					Record(false, "LOGIN_FAILED reason=" + failed.Reason);
				}
				else
				{
					string room;
					lock (sync) room = login.RoomId ?? lastLobbyRoom;
					var status = new MachineStatusReply { Status = MachineIdle, RoomId = room };
					SendFrame(client, GroupSystem, CmdMachineStatus, Proto(status));
					Record(false, "MACHINE_STATUS status=" + status.Status + " room=" + room);
				}
				return;
			}
			Record(true, "group=" + group + " command=" + command + " payload=" + payload.Length + " bytes");
		}

		static void SendFrame(TcpClient client, int group, int command, byte[] payload)
		{
			Write(client, Frame(group, command, payload));
		}

		static void Write(TcpClient client, byte[] bytes)
		{
			try
			{
				NetworkStream s = client.GetStream();
				lock (client)
				{
					s.Write(bytes, 0, bytes.Length);
					s.Flush();
				}
			}
			catch (Exception e)
			{
				Log("[machine] write failed: " + e.Message);
			}
		}

		static void Record(bool received, string text)
		{
			Log("[machine] " + (received ? "recv " : "sent ") + text);
		}
	}
}
