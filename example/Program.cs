// The start: it does the engine's part and no more. It registers the scenes of src/Layout, creates
// GameCore, starts the stub server, loads Splash, runs frames in real time and reads typed commands:
// click NAME, text NAME VALUE, key KEYCODE, send OBJECT METHOD ARG, wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public const float FrameTime = 1f / 30f;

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
		string news = Environment.GetEnvironmentVariable("SERVER_NEWS_VERSION");
		if (news != null)
		{
			StubServer.Server.NewsUpdate = int.Parse(news);
		}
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
			wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "click":
			GameObject target = GameObject.Find(parts[1]);
			if (target == null)
			{
				Console.WriteLine("no active object " + parts[1]);
				break;
			}
			ExecuteEvents.ExecuteHierarchy(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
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
			EngineHost.Frame(FrameTime);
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
