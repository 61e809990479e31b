// Stand-in for Unity's WWW, WWWForm and Ping, doing real requests with .NET (HttpClient, ICMP) through
// StubHosts: every host listed in the "hosts" file beside the assembly goes to 127.0.0.1 and the stub
// server's port for the scheme (https 47443, http 47080) with the original Host header; any other host
// fails like no network. HTTPS certificates are checked by ServicePointManager.ServerCertificateValidationCallback
// when set, else by the default policy. file:// URLs read local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// WWW and Ping each run their work on a background task that sets a volatile done flag in a
	/// finally block, and their properties return empty or placeholder values until then. Requests
	/// go through SendAsync, which refuses when EngineHost.Offline is set or the host is not
	/// listed. It sends to the rewritten loopback URL, restores the Host header, and gives a body
	/// with no Content-Type the form-encoding type. STUB_PORT_OFFSET shifts both stub ports by the
	/// same amount.
	/// </summary>
	public static class StubHosts
	{
		public static readonly int PortOffset = int.Parse(Environment.GetEnvironmentVariable("STUB_PORT_OFFSET") ?? "0");
		public static readonly int HttpsPort = 47443 + PortOffset, HttpPort = 47080 + PortOffset;
		static HashSet<string> s_Hosts;
		static readonly object s_Lock = new object();

		public static HashSet<string> Hosts
		{
			get
			{
				lock (s_Lock)
				{
					if (s_Hosts == null)
					{
						s_Hosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
						string file = Path.Combine(AppContext.BaseDirectory, "hosts");
						if (File.Exists(file))
							foreach (string raw in File.ReadAllLines(file))
							{
								int hash = raw.IndexOf('#');
								string line = (hash >= 0 ? raw.Substring(0, hash) : raw).Trim();
								if (line.Length > 0) s_Hosts.Add(line);
							}
					}
					return s_Hosts;
				}
			}
		}

		static bool IsLocal(string host) { return host == "127.0.0.1" || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase); }
		public static bool IsListed(string host) { return host != null && (IsLocal(host) || Hosts.Contains(host)); }

		public static string Address(string hostOrIp) { return IsListed(hostOrIp) ? "127.0.0.1" : null; }

		public static string Rewrite(string url)
		{
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return null;
			if (!IsListed(u.Host)) return null;
			int port = u.Scheme == "https" ? HttpsPort : u.Scheme == "http" ? HttpPort : -1;
			if (port < 0) return null;
			return new UriBuilder(u) { Host = "127.0.0.1", Port = port }.Uri.AbsoluteUri;
		}

		static HttpClient s_Client;
		internal static HttpClient Client
		{
			get
			{
				lock (s_Lock)
				{
					if (s_Client == null)
					{
						// Redirects are not followed here, so a 3xx response comes back as the
						// result, whereas Unity's WWW follows redirects.
						HttpClientHandler h = new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false, UseCookies = false };
						h.ServerCertificateCustomValidationCallback = (req, cert, chain, errors) =>
						{
							RemoteCertificateValidationCallback cb = ServicePointManager.ServerCertificateValidationCallback;
							return cb != null ? cb(req, cert, chain, errors) : errors == SslPolicyErrors.None;
						};
						// The 30-second timeout surfaces as the "Request timeout" error in WWW,
						// while Unity's WWW has no built-in timeout.
						s_Client = new HttpClient(h) { Timeout = TimeSpan.FromSeconds(30) };
					}
					return s_Client;
				}
			}
		}

		public static async Task<HttpResponseMessage> SendAsync(string url, string method, byte[] body, IDictionary<string, string> headers, CancellationToken token)
		{
			if (EngineHost.Offline) throw new HttpRequestException("Cannot resolve destination host");
			string target = Rewrite(url);
			if (target == null) throw new HttpRequestException("Cannot resolve destination host");
			Uri orig = new Uri(url);
			HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method ?? (body == null ? "GET" : "POST")), target);
			req.Headers.Host = orig.IsDefaultPort ? orig.Host : orig.Host + ":" + orig.Port;
			if (body != null) req.Content = new ByteArrayContent(body);
			if (headers != null)
				foreach (KeyValuePair<string, string> kv in headers)
				{
					if (kv.Key == null || kv.Value == null) continue;
					if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
					{
						if (req.Content == null) continue;
						req.Content.Headers.Remove(kv.Key);
						req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
				}
			if (body != null && req.Content.Headers.ContentType == null)
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			return await Client.SendAsync(req, token).ConfigureAwait(false);
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error, m_Text;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Dictionary<string, string> h = headers == null ? null : new Dictionary<string, string>(headers);
			Task.Run(() => Run(postData, h));
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (m_Url != null && m_Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(m_Url.Substring(5));
					while (path.StartsWith("//")) path = path.Substring(1);
					if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
					else m_Error = "Couldn't open file " + path;
					return;
				}
				using (HttpResponseMessage resp = await StubHosts.SendAsync(m_Url, null, postData, headers, m_Cancel.Token).ConfigureAwait(false))
				{
					m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers) rh[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Content.Headers) rh[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					m_ResponseHeaders = rh;
					if ((int)resp.StatusCode >= 400) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { m_Error = m_Cancel.IsCancellationRequested ? "Aborted" : "Request timeout"; }
			catch (Exception e) { m_Error = Describe(e); }
			finally { m_Done = true; }
		}

		internal static string Describe(Exception e)
		{
			for (Exception x = e; x != null; x = x.InnerException)
				if (x is System.Security.Authentication.AuthenticationException) return "SSL CA certificate error";
			for (Exception x = e; x != null; x = x.InnerException)
				if (x is System.Net.Sockets.SocketException) return "Cannot connect to destination host";
			return e.Message;
		}

		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !m_Done; } }
		/// <summary>
		/// Unity reports download progress as a fraction between 0 and 1, but this stub only ever
		/// gives 0 before completion and 1 after it.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				if (!m_Done) return "";
				if (m_Text == null)
				{
					int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
				}
				return m_Text;
			}
		}
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }
		public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return s == null ? null : WWWForm.UrlEncode(s, e); }
	}

	public class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Data = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly string m_Boundary;
		bool m_ContainsFiles;

		public WWWForm()
		{
			byte[] b = new byte[20];
			System.Security.Cryptography.RandomNumberGenerator.Fill(b);
			StringBuilder sb = new StringBuilder();
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			foreach (byte x in b) sb.Append(chars[x % chars.Length]);
			m_Boundary = sb.ToString();
		}

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName); m_FileNames.Add(null); m_Data.Add(e.GetBytes(value ?? "")); m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_ContainsFiles = true;
			bool png = contents != null && contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4E && contents[3] == 0x47;
			m_Names.Add(fieldName); m_FileNames.Add(fileName ?? fieldName + (png ? ".png" : ".dat"));
			m_Data.Add(contents ?? new byte[0]); m_Types.Add(mimeType ?? (png ? "image/png" : "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (m_ContainsFiles)
				{
					for (int i = 0; i < m_Names.Count; i++)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("--").Append(m_Boundary).Append("\r\n");
						sb.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
						sb.Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append("\"");
						if (m_FileNames[i] != null) sb.Append("; filename=\"").Append(m_FileNames[i]).Append("\"");
						sb.Append("\r\n\r\n");
						byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
						ms.Write(head, 0, head.Length);
						ms.Write(m_Data[i], 0, m_Data[i].Length);
						ms.Write(new byte[] { 13, 10 }, 0, 2);
					}
					byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
					ms.Write(end, 0, end.Length);
				}
				else
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < m_Names.Count; i++)
					{
						if (i > 0) sb.Append('&');
						sb.Append(UrlEncode(m_Names[i], Encoding.UTF8)).Append('=').Append(UrlEncode(Encoding.UTF8.GetString(m_Data[i]), Encoding.UTF8));
					}
					byte[] b = Encoding.UTF8.GetBytes(sb.ToString());
					ms.Write(b, 0, b.Length);
				}
				return ms.ToArray();
			}
		}

		internal static string UrlEncode(string s, Encoding e)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public sealed class Ping
	{
		volatile bool m_Done;
		int m_Time = -1;

		public Ping(string address)
		{
			string target = EngineHost.Offline ? null : StubHosts.Address(address);
			if (target == null) { m_Done = true; return; }
			Task.Run(() =>
			{
				try
				{
					using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
					{
						System.Net.NetworkInformation.PingReply r = p.Send(target, 4000);
						if (r.Status == System.Net.NetworkInformation.IPStatus.Success) m_Time = (int)r.RoundtripTime;
					}
				}
				catch (Exception) { }
				finally { m_Done = true; }
			});
		}
		public bool isDone { get { return m_Done; } }
		public int time { get { return m_Done ? m_Time : -1; } }
	}
}
