// Stand-in for the maker's servers: the settings a test or the example may change, and the state the
// stub server keeps from what it is sent (players, tokens, payments, saves, rooms, subscribers).
using System;
using System.Collections.Generic;
using System.Threading;

namespace StubServer
{
	public class Player
	{
		public string Id;
		public string Provider;
		public string ExternalId;
		public string Name;
		public int Role;
		public int Age;
		public string AdvertisingId;
	}

	public class Token
	{
		public string AccessToken;
		public string RefreshToken;
		public string PlayerId;
		public DateTime ExpiresUtc;
	}

	public class Payment
	{
		public string Id;
		public string PlayerId;
		public string Platform;
		public string Type;
		public string Sku;
		public string PurchaseToken;
		public int Role;
		public bool Clamped;
	}

	public class GameData
	{
		public string Id;
		public string PlayerId;
		public string GameInfoId;
	}

	public class Cell
	{
		public string Id;
		public string PlayerId;
		public string GameKey;
		public bool NewFlow;
		public string GameDataId;
		public byte[] File;
		public int HoursNumber;
		public string PlatformOs;
		public string Lang;
		public bool Cheat;
		public string Checksum;
		public long UpdateDate;
		public string Status;
		public string UploadPolicy;
	}

	public class ControllerConfigFile
	{
		public string Id;
		public string PlayerId;
		public string GameDataId;
		public byte[] File;
	}

	public class Room
	{
		public string Id;
		public string GameId;
		public string GameVersion;
	}

	public class AdRegion
	{
		public string Country;
		public int Age;
		public AdRegion(string country, int age) { Country = country; Age = age; }
	}

	public class Subscriber
	{
		public string Email;
	}

	public static partial class Server
	{

		public static int LatestVersion;
		public static bool ForceUpdateRequired;
		public static List<string> GdprCountries;
		public static int LegalVersion;
		public static bool EmptyLegalIndex;
		public static int CountryVersion;
		public static int NewsUpdate;
		public static List<AdRegion> AdBlockedRegions;
		public static string GameTitle;
		public static bool UseLocalName;
		public static string ControllerMapping;
		public static TimeSpan TokenLifetime;
		public static TimeSpan ClockOffset;
		public static bool RejectSignIn;
		public static int ForceClampError;
		public static string LobbyError;
		public static bool LobbyFindOpensRoom;
		public static string AppIdentifier;

		static void ResetSettings()
		{
			LatestVersion = 0;
			ForceUpdateRequired = true;
			GdprCountries = new List<string> {
				"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
				"LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB" };
			LegalVersion = 1;
			EmptyLegalIndex = false;
			CountryVersion = 1;
			NewsUpdate = 0;
			AdBlockedRegions = new List<AdRegion> { new AdRegion("US", 13), new AdRegion("KR", 14) };
			GameTitle = "Beyond Oasis";
			UseLocalName = false;
			ControllerMapping = "{\"version\":1,\"controllers\":[{\"name\":\"Xbox Controller\",\"A\":\"Action1\",\"B\":\"Action2\",\"C\":\"Action3\",\"Start\":\"Start\"}]}";
			TokenLifetime = TimeSpan.FromHours(1);
			ClockOffset = TimeSpan.Zero;
			RejectSignIn = false;
			ResetShop();
			ForceClampError = 0;
			LobbyError = null;
			LobbyFindOpensRoom = true;
			AppIdentifier = "com.dorbetor.beyondoasis";
			ResetPromoSettings();
			ResetMachineSettings();
		}

		static readonly List<Player> players = new List<Player>();
		static readonly List<Token> tokens = new List<Token>();
		static readonly List<Payment> payments = new List<Payment>();
		static readonly List<GameData> gameDatas = new List<GameData>();
		static readonly List<Cell> cells = new List<Cell>();
		static readonly List<ControllerConfigFile> controllerConfigs = new List<ControllerConfigFile>();
		static readonly List<Room> rooms = new List<Room>();
		static readonly List<Subscriber> subscribers = new List<Subscriber>();
		static int nextId;

		static void ResetState()
		{
			players.Clear();
			tokens.Clear();
			payments.Clear();
			gameDatas.Clear();
			cells.Clear();
			controllerConfigs.Clear();
			rooms.Clear();
			subscribers.Clear();
			nextId = 0;
			lastLobbyRoom = null;
		}

		static string NewId()
		{
			return (0x5a000000 + Interlocked.Increment(ref nextId)).ToString("x8") + Guid.NewGuid().ToString("N").Substring(0, 16);
		}

		public static List<Player> Players { get { lock (sync) return new List<Player>(players); } }
		public static List<Payment> Payments { get { lock (sync) return new List<Payment>(payments); } }
		public static List<GameData> GameDatas { get { lock (sync) return new List<GameData>(gameDatas); } }
		public static List<Cell> Cells { get { lock (sync) return new List<Cell>(cells); } }
		public static List<Subscriber> Subscribers { get { lock (sync) return new List<Subscriber>(subscribers); } }

		public static DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }

		static Server()
		{
			ResetSettings();
		}
	}
}
