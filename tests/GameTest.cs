using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>Each test starts from a clean engine, a fresh data folder and a clean stub server.</summary>
public abstract class GameTest : IDisposable
{
	static bool booted;

	protected GameTest()
	{
		EngineHost.Reset();
		EngineHost.EchoToConsole = false;
		EngineHost.Offline = false;
		MyClasses.MyLogger.ENABLE_LOG = false;
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		StubServer.Server.Reset();
		SdkHost.Reset();
		GameConfigs.countProcessInit = 0;
		GameConfigs.isInitGameCompleted = false;
		GameConfigs.isLoadedLogo = false;
		GameConfigs.isLoadedCrossPromo = false;
		GameConfigs.isNotCompletedCrossPromo = false;
		GameConfigs.UpdateGDPR();
		if (!booted)
		{
			booted = true;
			StubServer.Server.Start();
			Zenject.StubContainer.Install();
			GameLayout.RegisterScenes();
		}
	}

	/// <summary>Creates GameCore and loads a scene, as the start does.</summary>
	protected void Start(string scene = "Splash")
	{
		Zenject.StubContainer.Clear();
		GameLayout.CreateGameCore();
		EngineHost.LoadScene(scene);
	}

	/// <summary>Runs frames of 1/30 s until the condition holds or the seconds have passed in game time
	/// and in real time, so that answers of the stub server can arrive on a slow machine. In real time,
	/// game time keeps pace with the clock, for the game's own deadlines on real answers (pings).</summary>
	protected bool RunUntil(Func<bool> condition, float seconds, bool realTime = false)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (float t = 0; !condition() && (t < seconds || clock.Elapsed.TotalSeconds < seconds); t += 1f / 30f)
		{
			EngineHost.Frame(1f / 30f);
			do
			{
				System.Threading.Thread.Sleep(t < seconds ? 1 : 5);
			}
			while (realTime && clock.Elapsed.TotalSeconds < t);
		}
		return condition();
	}

	/// <summary>Taps the named object, as the start's click does, then runs a frame.</summary>
	protected static void Click(string name)
	{
		Click(GameObject.Find(name));
	}

	protected static void Click(GameObject target)
	{
		Xunit.Assert.NotNull(target);
		ExecuteEvents.ExecuteHierarchy(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		EngineHost.Frame(0.1f);
	}

	public virtual void Dispose()
	{
	}
}
