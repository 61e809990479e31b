// The start: it does the engine's part and no more. It registers the scenes of src/Layout, creates
// GameCore, starts the stub server, loads Splash, runs frames in real time and reads typed commands:
// click NAME, drag NAME DX DY, text NAME VALUE, key KEYCODE, send OBJECT METHOD ARG, pause, resume,
// wait SECONDS, quit. AD_NO_FILL=1 makes the ad stand-in find no ad to load.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public const float FrameTime = 1f / 30f;

	/// <summary>The app is in the background: the engine runs no frames.</summary>
	static bool paused;
	static readonly Stopwatch background = new Stopwatch();

	/// <summary>Sets up the engine stand-in, the stub server and GameCore, then loads Splash.</summary>
	public static void Boot()
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		if (data != null)
		{
			EngineHost.PersistentDataPath = data;
		}
		string country = Environment.GetEnvironmentVariable("DEVICE_COUNTRY");
		if (country != null)
		{
			AndroidDevice.Country = country;
		}
		string latest = Environment.GetEnvironmentVariable("SERVER_LATEST_VERSION");
		if (latest != null)
		{
			StubServer.Server.LatestVersion = int.Parse(latest);
		}
		string legal = Environment.GetEnvironmentVariable("SERVER_LEGAL_VERSION");
		if (legal != null)
		{
			StubServer.Server.LegalVersion = int.Parse(legal);
		}
		string news = Environment.GetEnvironmentVariable("SERVER_NEWS_VERSION");
		if (news != null)
		{
			StubServer.Server.NewsUpdate = int.Parse(news);
		}
		MoPubAndroid.HostFailLoads = Environment.GetEnvironmentVariable("AD_NO_FILL") == "1";
		StubServer.Server.Logger = Console.WriteLine;
		StubServer.Server.Start();
		Zenject.StubContainer.Install();
		GameLayout.RegisterScenes();
		GameLayout.CreateGameCore();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
	}

	/// <summary>Runs one typed command; false when the command is quit.</summary>
	public static bool Execute(string line, Action<float> wait)
	{
		string[] parts = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
		{
			return true;
		}
		switch (parts[0])
		{
		case "quit":
			return false;
		case "wait":
			wait(float.Parse(parts[1], CultureInfo.InvariantCulture));
			break;
		case "click":
			GameObject target = Find(parts[1]);
			if (target != null)
			{
				ExecuteEvents.ExecuteHierarchy(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			}
			break;
		case "drag":
			GameObject dragged = Find(parts[1]);
			if (dragged == null)
			{
				break;
			}
			Vector2 delta = new Vector2(float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
			ExecuteEvents.ExecuteHierarchy(dragged, new PointerEventData(EventSystem.current) { delta = delta }, ExecuteEvents.dragHandler);
			Console.WriteLine(parts[1] + " at " + dragged.transform.position);
			break;
		case "pause":
		case "resume":
			paused = parts[0] == "pause";
			if (paused)
			{
				background.Restart();
			}
			EngineHost.Pause(paused, paused ? 0f : (float)background.Elapsed.TotalSeconds);
			break;
		case "text":
			InputField field = GameObject.Find(parts[1]).GetComponent<InputField>();
			field.text = parts.Length > 2 ? line.Trim().Substring(line.Trim().IndexOf(parts[1]) + parts[1].Length + 1) : string.Empty;
			field.onEndEdit.Invoke(field.text);
			break;
		case "key":
			InputHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
			break;
		case "send":
			GameObject.Find(parts[1]).SendMessage(parts[2], parts.Length > 3 ? parts[3] : null);
			break;
		default:
			Console.WriteLine("unknown command " + parts[0]);
			break;
		}
		return true;
	}

	static GameObject Find(string name)
	{
		GameObject found = GameObject.Find(name);
		if (found == null)
		{
			Console.WriteLine("no active object " + name);
		}
		return found;
	}

	public static void Main(string[] args)
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene loaded: " + scene.name);
		Boot();

		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				commands.Add(line);
			}
			commands.Add("quit");
		});
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double waitUntil = 0;
		bool running = true;
		while (running && !EngineHost.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			string command;
			if (now >= waitUntil && commands.TryTake(out command))
			{
				Console.WriteLine("> " + command);
				running = Execute(command, seconds => waitUntil = clock.Elapsed.TotalSeconds + seconds);
			}
			if (!paused)
			{
				EngineHost.Frame(FrameTime);
			}
			double sleep = FrameTime - (clock.Elapsed.TotalSeconds - now);
			if (sleep > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
			}
		}
		EngineHost.Quit();
		StubServer.Server.Stop();
	}
}
