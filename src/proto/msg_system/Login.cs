using ProtoBuf;

namespace proto.msg_system
{
	/// <summary>
	/// The client's login on the machine (system group, command SocketMessage.CMD_LOGIN).
	/// </summary>
	[ProtoContract]
	public class Login
	{
		[ProtoMember(1)]
		public string gameCode;

		[ProtoMember(2)]
		public int clientVersion;

		[ProtoMember(3)]
		public string roomId;
	}
}
