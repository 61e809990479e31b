using ProtoBuf;

namespace proto.msg_system
{
	/// <summary>
	/// The machine refused the login (system group, command SocketMessage.CMD_LOGIN_FAILED);
	/// reason is a localization key.
	/// </summary>
	[ProtoContract]
	public class LoginFailed
	{
		[ProtoMember(1)]
		public string reason;
	}
}
