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
		/// <summary>"google", "facebook" or "apple".</summary>
		public string Provider;
		/// <summary>The auth code, Facebook user id or Game Center player id it signed in with.</summary>
		public string ExternalId;
		public string Name;
		public int Role;
		public int Age;
		public string AdvertisingId;
		public string GameKey;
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
		public string OrderId;
		public string PackageName;
		public string CurrencyCode;
		public int Role;
		public bool Clamped;
	}

	public class GameData
	{
		public string Id;
		public string PlayerId;
		public string GameInfoId;
		public long CreatedAt;
	}

	/// <summary>A saved game cell, from the older calls (GameDataId set) or the newer ones (NewFlow).</summary>
	public class Cell
	{
		public string Id;
		public string PlayerId;
		public string GameKey;
		public bool NewFlow;
		public string GameDataId;
		public byte[] File;
		public string FileName;
		public long UpdatedAt;
		public int HoursNumber;
		public string PlatformOs;
		public int Platform;
		public string Lang;
		public bool Cheat;
		public int Category;
		public string Checksum;
		public long UpdateDate;
		public string Status;
		/// <summary>One-time upload policy handed out by the upload header call.</summary>
		public string UploadPolicy;
	}

	public class ControllerConfigFile
	{
		public string Id;
		public string PlayerId;
		public string GameDataId;
		public byte[] File;
		public long UpdatedAt;
	}

	public class Room
	{
		public string Id;
		public string GameId;
		public string GameVersion;
		public string CreatedBy;
		public int Requests;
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
		public string GameKey;
		public DateTime Time;
	}

	public static partial class Server
	{
		// ------------------------------------------------------------------ settings (Reset restores them)

		/// <summary>Newest client version; the force-update check reports a newer version when the client's is lower.</summary>
		public static int LatestVersion;
		/// <summary>Whether a newer version is a forced update.</summary>
		public static bool ForceUpdateRequired;
		public static string StoreUrl;
		/// <summary>Country codes listed as GDPR in country_regulation.txt.</summary>
		public static List<string> GdprCountries;
		/// <summary>"L" and "C" of legal.txt.</summary>
		public static int LegalVersion;
		public static int CountryVersion;
		/// <summary>Version of the latest news (news.txt); 0 = none.</summary>
		public static int NewsUpdate;
		/// <summary>Under-age ad-blocked regions of config.txt.</summary>
		public static List<AdRegion> AdBlockedRegions;
		public static string GameTitle;
		public static bool UseLocalName;
		public static string ControllerMapping;
		/// <summary>Lifetime of an access token from its sign-in.</summary>
		public static TimeSpan TokenLifetime;
		/// <summary>Added to the machine's clock for the server time and token expiry.</summary>
		public static TimeSpan ClockOffset;
		/// <summary>Sign-in answers status 401 / code 140.</summary>
		public static bool RejectSignIn;
		/// <summary>When not 0, the role clamp fails with this code (120 = payment already used).</summary>
		public static int ForceClampError;
		/// <summary>Answer of the lobby as an error with this message (a localization key); null = normal.</summary>
		public static string LobbyError;
		/// <summary>room/find opens a room that is not open yet (true) or answers 404 (false).</summary>
		public static bool LobbyFindOpensRoom;
		/// <summary>The application id of the deep links in invite pages.</summary>
		public static string AppIdentifier;

		static void ResetSettings()
		{
			LatestVersion = 0;
			ForceUpdateRequired = true;
			StoreUrl = "https://play.google.com/store/apps/details?id=com.dorbetor.beyondoasis";
			GdprCountries = new List<string> {
				"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
				"LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB" };
			LegalVersion = 1;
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

		// ------------------------------------------------------------------ state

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

		/// <summary>A 24-hex-digit id, like the ids the client code carries (e.g. ControllerConfigID).</summary>
		static string NewId()
		{
			return (0x5a000000 + Interlocked.Increment(ref nextId)).ToString("x8") + Guid.NewGuid().ToString("N").Substring(0, 16);
		}

		public static List<Player> Players { get { lock (sync) return new List<Player>(players); } }
		public static List<Token> Tokens { get { lock (sync) return new List<Token>(tokens); } }
		public static List<Payment> Payments { get { lock (sync) return new List<Payment>(payments); } }
		public static List<GameData> GameDatas { get { lock (sync) return new List<GameData>(gameDatas); } }
		public static List<Cell> Cells { get { lock (sync) return new List<Cell>(cells); } }
		public static List<ControllerConfigFile> ControllerConfigs { get { lock (sync) return new List<ControllerConfigFile>(controllerConfigs); } }
		public static List<Room> Rooms { get { lock (sync) return new List<Room>(rooms); } }
		public static List<Subscriber> Subscribers { get { lock (sync) return new List<Subscriber>(subscribers); } }

		/// <summary>The server's clock (UTC) with ClockOffset.</summary>
		public static DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }

		static Server()
		{
			ResetSettings();
		}
	}
}
