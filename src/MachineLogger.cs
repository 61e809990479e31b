/*
 * IMachineLogger implementation whose two Log overloads discard their input.
 */
using System;
using Phoenix.Output;

public class MachineLogger : IMachineLogger
{
    public MachineLogger()
    {
    }

    public void Log(Exception e)
    {
    }

    public void Log(LOG_LEVEL level, string msg)
    {
    }
}
