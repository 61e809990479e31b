// Stand-in for the maker's servers: one in-process stub server on 127.0.0.1 (HTTPS 47443 with the
// development certificate, plain HTTP 47080, the multiplayer machine on TCP 47190). It keeps what it is
// sent in memory and answers from it. Routes are by Host header + path (see the route table in Routes()).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace StubServer
{
	public class LoggedRequest
	{
		public string Scheme;
		public string Method;
		public string Host;
		public string Path;
		public string Query;
		public Dictionary<string, string> Form;
		public int Status;
		public int ResultStatus;
		public string Reply;

		public override string ToString()
		{
			return Method + " " + Scheme + "://" + Host + Path + (string.IsNullOrEmpty(Query) ? "" : "?" + Query) + " -> " + Status
				+ (ResultStatus != 0 ? " (" + ResultStatus + ")" : "");
		}
	}

	public static partial class Server
	{
		public static readonly int HttpsPort = UnityEngine.StubHosts.HttpsPort;
		public static readonly int HttpPort = UnityEngine.StubHosts.HttpPort;
		public static readonly int MachinePort = 47190 + UnityEngine.StubHosts.PortOffset;
		public const string MachineHost = "127.0.0.1";

		public static readonly string[] CloudHosts = { "prd.cloud-service.example", "stg.cloud-service.example", "172.20.10.30", "localhost", "127.0.0.1" };
		public static readonly string[] StorageHosts = { "cloudsave-prod.storage.example", "cloudsave-staging.storage.example", "cloudsave-dev.storage.example" };
		public const string PromoStorageHost = "promo-storage.example";
		public const string PromoAssetsHost = "promo-assets.example";

		static readonly object sync = new object();
		static TcpListener httpsListener, httpListener, machineListener;
		static X509Certificate2 certificate;
		static CancellationTokenSource cts;
		static readonly List<LoggedRequest> requests = new List<LoggedRequest>();

		public static Action<string> Logger;

		public static List<LoggedRequest> Requests
		{
			get { lock (sync) return new List<LoggedRequest>(requests); }
		}

		public static List<LoggedRequest> RequestsTo(string pathPart)
		{
			return Requests.FindAll(r => r.Path.IndexOf(pathPart, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		public static void Start()
		{
			lock (sync)
			{
				if (cts != null) return;
				if (certificate == null) certificate = LoadCertificate();
				cts = new CancellationTokenSource();
				httpsListener = Listen(HttpsPort);
				httpListener = Listen(HttpPort);
				machineListener = Listen(MachinePort);
				CancellationToken token = cts.Token;
				Task.Run(() => AcceptHttp(httpsListener, true, token));
				Task.Run(() => AcceptHttp(httpListener, false, token));
				Task.Run(() => AcceptMachine(machineListener, token));
			}
		}

		public static void Stop()
		{
			lock (sync)
			{
				if (cts == null) return;
				cts.Cancel();
				foreach (TcpListener l in new[] { httpsListener, httpListener, machineListener })
				{
					try { l.Stop(); } catch (Exception) { }
				}
				CloseMachineClients();
				cts = null;
			}
		}

		public static void Reset()
		{
			lock (sync)
			{
				requests.Clear();
				ResetSettings();
				ResetState();
				ResetMachine();
			}
		}

		static TcpListener Listen(int port)
		{
			var l = new TcpListener(IPAddress.Loopback, port);
			l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			l.Start();
			return l;
		}

		static X509Certificate2 LoadCertificate()
		{
			string dir = AppContext.BaseDirectory;
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string pem = Path.Combine(d.FullName, "Resources", "cert_development.pem");
				string key = Path.Combine(d.FullName, "cert_development.key");
				if (File.Exists(pem) && File.Exists(key)) return Load(pem, key);
				pem = Path.Combine(d.FullName, "src", "Resources", "cert_development.pem");
				key = Path.Combine(d.FullName, "stubs", "Server", "cert_development.key");
				if (File.Exists(pem) && File.Exists(key)) return Load(pem, key);
			}
			throw new FileNotFoundException("cert_development.pem / cert_development.key not found from " + dir);
		}

		static X509Certificate2 Load(string pem, string key)
		{
			using (X509Certificate2 c = X509Certificate2.CreateFromPemFile(pem, key))
			{
				return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pkcs12), null);
			}
		}

		static async Task AcceptHttp(TcpListener listener, bool tls, CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(token); }
				catch (Exception) { return; }
				new Thread(() => ServeHttp(client, tls)) { IsBackground = true }.Start();
			}
		}

		static void ServeHttp(TcpClient client, bool tls)
		{
			using (client)
			{
				try
				{
					client.ReceiveTimeout = 15000;
					client.SendTimeout = 15000;
					Stream s = client.GetStream();
					if (tls)
					{
						var ssl = new SslStream(s, false);
						ssl.AuthenticateAsServer(certificate, false, SslProtocols.None, false);
						s = ssl;
					}
					using (s)
					{
						HttpRequest req = Http.Read(s, tls ? "https" : "http");
						if (req == null) return;
						HttpReply reply = Dispatch(req);
						Http.Write(s, reply);
					}
				}
				catch (Exception e)
				{
					Log("[server] connection error: " + e.GetType().Name + ": " + e.Message);
				}
			}
		}

		static void Log(string line)
		{
			Action<string> l = Logger;
			if (l != null)
			{
				try { l(line); } catch (Exception) { }
			}
		}

		delegate HttpReply Handler(HttpRequest r, Match m);

		class Route
		{
			public string Method;
			public string[] Hosts;
			public Regex Path;
			public Handler Handle;
		}

		static List<Route> routes;

		static void Add(List<Route> list, string method, string[] hosts, string pathPattern, Handler h)
		{
			list.Add(new Route { Method = method, Hosts = hosts, Path = new Regex("^" + pathPattern + "$", RegexOptions.IgnoreCase), Handle = h });
		}

		static HttpReply Dispatch(HttpRequest r)
		{
			if (routes == null) routes = Routes();
			HttpReply reply = null;
			bool pathKnown = false;
			foreach (Route route in routes)
			{
				if (Array.IndexOf(route.Hosts, r.Host) < 0) continue;
				Match m = route.Path.Match(r.Path);
				if (!m.Success) continue;
				pathKnown = true;
				if (route.Method != "*" && route.Method != r.Method) continue;
				try
				{
					reply = route.Handle(r, m);
				}
				catch (Exception e)
				{
					Log("[server] handler error: " + e);
					reply = HttpReply.Text(500, "Internal Server Error: " + e.Message);
				}
				break;
			}
			if (reply == null) reply = HttpReply.Text(pathKnown ? 405 : 404, pathKnown ? "Method Not Allowed" : "Not Found");

			var entry = new LoggedRequest
			{
				Scheme = r.Scheme,
				Method = r.Method,
				Host = r.Host,
				Path = r.Path,
				Query = r.Query,
				Form = new Dictionary<string, string>(),
				Status = reply.Status,
				Reply = reply.ContentType.StartsWith("image/") ? "(" + reply.Body.Length + " bytes)" : System.Text.Encoding.UTF8.GetString(reply.Body),
			};
			foreach (var f in r.Form) entry.Form[f.Key] = r.F(f.Key);
			int rs;
			if (reply.ContentType.StartsWith("application/json") && TryEnvelopeStatus(entry.Reply, out rs)) entry.ResultStatus = rs;
			lock (sync) requests.Add(entry);
			Log("[server] " + entry);
			return reply;
		}

		static bool TryEnvelopeStatus(string json, out int status)
		{
			status = 0;
			Match m = Regex.Match(json, "^\\{\"status\":(\\d+)");
			return m.Success && int.TryParse(m.Groups[1].Value, out status);
		}

		static List<Route> Routes()
		{
			var t = new List<Route>();
			string[] cloud = CloudHosts, storage = StorageHosts;
			string[] pstore = { PromoStorageHost }, passets = { PromoAssetsHost };

			Add(t, "POST", cloud, "/api/common/time", ServerTime);
			Add(t, "POST", cloud, "/gosso/api/auth/(google|facebook|apple)", SignIn);
			Add(t, "POST", cloud, "/gosso/api/payments/(google|apple)/(product|subscription)", CheckPayment);
			Add(t, "POST", cloud, "/gosso/api/payments/apple/restore", RestoreApple);
			Add(t, "GET", cloud, "/gosso/api/payments/google/items", ActivePaymentItems);
			Add(t, "POST", cloud, "/gosso/payment/price", PremiumPriceOf);
			Add(t, "PUT", cloud, "/api/games/players/me/payment/(google|apple)/([^/]+)", ClampRole);
			Add(t, "POST", cloud, "/api/games/players/advertising", Advertising);
			Add(t, "GET", cloud, "/api/games/players/me", Me);
			Add(t, "GET", cloud, "/api/games/players/me/age", GetAge);
			Add(t, "PUT", cloud, "/api/games/players/me/age", PutAge);
			Add(t, "GET", cloud, "/api/common/mailchimp/subscribed/(.*)", Subscribe);
			Add(t, "GET", cloud, "/api/common/update/force/(\\d+)/(-?\\d+)", ForceUpdate);
			Add(t, "GET", cloud, "/api/invite/([^/]+)", Invite);
			Add(t, "POST", cloud, "/api/createGameData", CreateGameData);
			Add(t, "POST", cloud, "/api/gameDataInfo", GameDataInfo);
			Add(t, "POST", cloud, "/api/createGameCell", CreateGameCell);
			Add(t, "POST", cloud, "/api/saveGameCell", SaveGameCell);
			Add(t, "GET", cloud, "/api/getGameCellByGameData", ListGameCells);
			Add(t, "GET", cloud, "/api/getGameCell", GetGameCell);
			Add(t, "POST", cloud, "/api/deleteGameCell", DeleteGameCell);
			Add(t, "POST", cloud, "/api/createControllerConfig", CreateControllerConfig);
			Add(t, "POST", cloud, "/api/updateControllerConfig", UpdateControllerConfig);
			Add(t, "GET", cloud, "/api/getControllerConfig", GetControllerConfig);
			Add(t, "POST", cloud, "/api/games/cloud/cells", CreateCellNew);
			Add(t, "GET", cloud, "/api/games/cloud/upload/header/cells/([^/]+)", UploadHeader);
			Add(t, "PUT", cloud, "/api/games/cloud/cells/([^/]+)", UpdateCellNew);
			Add(t, "DELETE", cloud, "/api/games/cloud/cells/([^/]+)", DeleteCellNew);
			Add(t, "GET", cloud, "/api/games/cloud/download/cells/data", ListCellsNew);
			Add(t, "GET", cloud, "/PhoenixStandalone/config\\.txt", GameConfigFile);
			Add(t, "GET", cloud, "/PhoenixStandalone/controller_mapping\\.txt", ControllerMappingFile);
			Add(t, "GET", cloud, "/PhoenixStandalone/legal\\.txt", LegalIndexFile);
			Add(t, "GET", cloud, "/PhoenixStandalone/country_regulation\\.txt", CountryRegulationFile);
			Add(t, "GET", cloud, "/PhoenixStandalone/news\\.txt", NewsFile);
			Add(t, "GET", cloud, "/PhoenixStandalone/(news|contact)\\.html", Page);
			Add(t, "POST", storage, "/lobby/room/(create|find|quick_join)", Lobby);
			Add(t, "POST", storage, "/upload", StorageUpload);
			Add(t, "GET", storage, "/cells/([^/]+)", DownloadCellFile);
			Add(t, "GET", pstore, "/Standalone/Image/cpp/RouterMeta\\.json", RouterMeta);
			Add(t, "GET", pstore, "/Standalone/Image/cpp/([A-Za-z0-9_-]+)\\.gif", PromoGif);
			Add(t, "GET", passets, "/crosspromo/RouterMeta\\.json", RouterMeta);
			Add(t, "GET", passets, "/crosspromo/gif/([A-Za-z0-9_-]+)\\.gif", PromoGif);
			return t;
		}
	}
}
