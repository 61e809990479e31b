using ProtoBuf;

namespace proto.msg_system
{
	/// <summary>
	/// The machine's answer to a login (system group, command SocketMessage.CMD_MACHINE_STATUS).
	/// </summary>
	[ProtoContract]
	public class MachineStatus
	{
		[ProtoMember(1)]
		public MachineStatusCode status;

		[ProtoMember(2)]
		public string roomId;
	}
}
