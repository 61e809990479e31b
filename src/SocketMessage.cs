using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using proto.msg_system;

/// <summary>
/// One message of the multiplayer machine. On the wire a frame is the Base128 length L
/// (= 1 + payload length), one tag byte (group &lt;&lt; 4 | command) and the protobuf payload;
/// L = 0 is an empty frame. Group 0 is the system group.
/// </summary>
public class SocketMessage
{
	public const int GROUP_SYSTEM = 0;
	public const int CMD_LOGIN = 1;
	public const int CMD_MACHINE_STATUS = 2;
	public const int CMD_LOGIN_FAILED = 3;

	private static readonly Dictionary<int, Type> messageTypes = new Dictionary<int, Type>
	{
		{ Tag(GROUP_SYSTEM, CMD_LOGIN), typeof(Login) },
		{ Tag(GROUP_SYSTEM, CMD_MACHINE_STATUS), typeof(MachineStatus) },
		{ Tag(GROUP_SYSTEM, CMD_LOGIN_FAILED), typeof(LoginFailed) },
	};

	public int groupId;
	public int commandId;
	/// <summary>
	/// The decoded message; null for an empty frame or a tag of no known message.
	/// </summary>
	public object message;
	/// <summary>
	/// The payload as received.
	/// </summary>
	public byte[] payload;

	public static int Tag(int group, int command)
	{
		if (group < 0 || group > 15 || command < 0 || command > 15)
		{
			throw new ArgumentOutOfRangeException("group/command", "group and command must be 0..15");
		}
		return (group << 4) | command;
	}

	/// <summary>
	/// The frame of a message with a payload.
	/// </summary>
	public static byte[] ToArray<T>(int group, int command, T msg)
	{
		byte[] body = new byte[0];
		if (msg != null)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				Serializer.NonGeneric.Serialize(ms, msg);
				body = ms.ToArray();
			}
		}
		return Frame(Tag(group, command), body);
	}

	/// <summary>
	/// The frame of a command without payload: {0x01, tag}.
	/// </summary>
	public static byte[] ToArray(int group, int command)
	{
		return Frame(Tag(group, command), new byte[0]);
	}

	private static byte[] Frame(int tag, byte[] body)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			uint length = (uint)(body.Length + 1);
			while (length >= 0x80)
			{
				ms.WriteByte((byte)(length | 0x80));
				length >>= 7;
			}
			ms.WriteByte((byte)length);
			ms.WriteByte((byte)tag);
			ms.Write(body, 0, body.Length);
			return ms.ToArray();
		}
	}

	/// <summary>
	/// The message of a received frame. Runs on the socket thread: no engine calls.
	/// </summary>
	public static SocketMessage decode(int tag, byte[] payload = null)
	{
		SocketMessage result = new SocketMessage();
		result.groupId = (tag >> 4) & 0x0F;
		result.commandId = tag & 0x0F;
		result.payload = payload ?? new byte[0];

		Type type;
		if (messageTypes.TryGetValue(tag & 0xFF, out type))
		{
			using (MemoryStream ms = new MemoryStream(result.payload))
			{
				result.message = Serializer.NonGeneric.Deserialize(type, ms);
			}
		}
		return result;
	}
}
