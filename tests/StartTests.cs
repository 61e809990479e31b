/*
 * Checks that EnableDebugLog switches logging on after seven clicks 0.1 s apart and off again at
 * the eighth.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The program's own code runs on the engine loop.</summary>
public class StartTests : GameTest
{
	[Fact]
	public void EnableDebugLogTurnsLoggingOnAtTheSeventhClick()
	{
		GameObject go = new GameObject("DebugSwitch");
		EnableDebugLog debug = go.AddComponent<EnableDebugLog>();
		for (int i = 0; i < 7; i++)
		{
			debug.OnClick();
			EngineHost.Frame(0.1f);
		}
		Assert.True(MyClasses.MyLogger.ENABLE_LOG);
		debug.OnClick();
		Assert.False(MyClasses.MyLogger.ENABLE_LOG);
	}
}
