// Stand-in for Unity's UnityEngine.Application on an Android device: data path, identifier, product
// name, version (from Resources Configs/build_version), platform, network reachability from the
// machine's interfaces (EngineHost.Offline overrides), OpenURL/Quit recorded in EngineHost.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8, Android = 11
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static string persistentDataPath
		{
			get
			{
				string p = EngineHost.PersistentDataPath;
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Both are fixed strings here. Unity reads identifier and productName from the player
		/// settings.
		/// </summary>
		public static string identifier { get { return "com.dorbetor.beyondoasis"; } }
		public static string productName { get { return "Beyond Oasis"; } }
		/// <summary>
		/// Taken from the first line of the Configs/build_version text resource, after any '=',
		/// with "1.0" when the resource or value is missing. Unity takes it from the player
		/// settings.
		/// </summary>
		public static string version
		{
			get
			{
				TextAsset t = Resources.Load<TextAsset>("Configs/build_version");
				if (t == null) return "1.0";
				string line = t.text.Split('\n')[0];
				int eq = line.IndexOf('=');
				string v = (eq >= 0 ? line.Substring(eq + 1) : line).Trim();
				return v.Length > 0 ? v : "1.0";
			}
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		static int s_ReachabilityFrame = -1;
		static NetworkReachability s_Reachability;
		public static NetworkReachability internetReachability
		{
			get
			{
				if (EngineHost.Offline) return NetworkReachability.NotReachable;
				if (s_ReachabilityFrame == Time.frameCount) return s_Reachability;
				s_ReachabilityFrame = Time.frameCount;
				s_Reachability = NetworkReachability.NotReachable;
				try
				{
					foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
						if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
							s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				}
				catch (Exception) { }
				return s_Reachability;
			}
		}

		/// <summary>
		/// The URL is only recorded and logged here. Unity opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			EngineHost.OpenedUrls.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			Debug.Log("Application.Quit requested");
		}

		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			string file = Path.Combine(persistentDataPath, "advertising_id");
			string id;
			try
			{
				if (File.Exists(file)) id = File.ReadAllText(file).Trim();
				else { id = Guid.NewGuid().ToString(); File.WriteAllText(file, id); }
			}
			catch (Exception e) { id = null; Debug.LogException(e); }
			EngineHost.RunNextFrame(() => delegateMethod(id, id != null, id == null ? "no advertising id" : ""));
			return true;
		}
	}
}
