namespace proto.msg_system
{
	/// <summary>
	/// State of the multiplayer machine. IDLE is not 0, so an IDLE status always has a payload.
	/// </summary>
	public enum MachineStatusCode
	{
		MACHINE_NONE = 0,
		MACHINE_IDLE = 1,
		MACHINE_BUSY = 2,
	}
}
