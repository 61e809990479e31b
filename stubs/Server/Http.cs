// Stand-in for the maker's web servers (HTTP side): a small HTTP/1.1 request reader and response writer
// used by StubServer.Server (request line, headers, Content-Length or chunked body, url-encoded and
// multipart/form-data forms). One request a connection; each response closes the connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace StubServer
{
	public class HttpRequest
	{
		public string Scheme;
		public string Method;
		public string RawMethod;
		public string Host;
		public string Path;
		public string Query = string.Empty;
		public Dictionary<string, string> QueryValues = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] BodyBytes = new byte[0];
		public Dictionary<string, List<string>> Form = new Dictionary<string, List<string>>();
		public Dictionary<string, FormFile> Files = new Dictionary<string, FormFile>();

		public string Header(string name)
		{
			string v;
			return Headers.TryGetValue(name, out v) ? v : null;
		}

		public string F(string name)
		{
			List<string> values;
			if (!Form.TryGetValue(name, out values)) return null;
			foreach (string v in values) if (!string.IsNullOrEmpty(v)) return v;
			return values.Count > 0 ? values[0] : null;
		}

		public string Q(string name)
		{
			string v;
			return QueryValues.TryGetValue(name, out v) ? v : null;
		}
	}

	public class FormFile
	{
		public byte[] Data;
	}

	public class HttpReply
	{
		public int Status = 200;
		public string ContentType = "application/json; charset=utf-8";
		public byte[] Body = new byte[0];
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		public static HttpReply Text(int status, string text, string contentType = "text/plain; charset=utf-8")
		{
			return new HttpReply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text ?? string.Empty) };
		}

		public static HttpReply Bytes(byte[] data, string contentType)
		{
			return new HttpReply { Status = 200, ContentType = contentType, Body = data };
		}
	}

	static class Http
	{
		const int MaxHeaderBytes = 64 * 1024;
		const int MaxBodyBytes = 32 * 1024 * 1024;

		public static HttpRequest Read(Stream s, string scheme)
		{
			string head = ReadHead(s);
			if (head == null) return null;
			string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
			string[] first = lines[0].Split(' ');
			if (first.Length < 2) throw new InvalidDataException("bad request line: " + lines[0]);

			var r = new HttpRequest { Scheme = scheme, RawMethod = first[0].ToUpperInvariant() };
			for (int i = 1; i < lines.Length; i++)
			{
				int c = lines[i].IndexOf(':');
				if (c > 0) r.Headers[lines[i].Substring(0, c).Trim()] = lines[i].Substring(c + 1).Trim();
			}
			string target = first[1];
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				var u = new Uri(target);
				target = u.PathAndQuery;
				if (r.Header("Host") == null) r.Headers["Host"] = u.Host;
			}
			int q = target.IndexOf('?');
			r.Path = q < 0 ? target : target.Substring(0, q);
			r.Query = q < 0 ? string.Empty : target.Substring(q + 1);
			ParseUrlEncoded(r.Query, r.QueryValues, null);
			string host = r.Header("Host") ?? string.Empty;
			if (host.StartsWith("["))
			{
				int e = host.IndexOf(']');
				host = e > 0 ? host.Substring(1, e - 1) : host;
			}
			else if (host.IndexOf(':') >= 0)
			{
				host = host.Substring(0, host.IndexOf(':'));
			}
			r.Host = host.ToLowerInvariant();
			string ovr = r.Header("X-HTTP-Method-Override");
			r.Method = string.IsNullOrEmpty(ovr) ? r.RawMethod : ovr.Trim().ToUpperInvariant();

			if (string.Equals(r.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
			{
				byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
				s.Write(cont, 0, cont.Length);
				s.Flush();
			}
			if (string.Equals(r.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
			{
				r.BodyBytes = ReadChunked(s);
			}
			else
			{
				int len;
				if (int.TryParse(r.Header("Content-Length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out len) && len > 0)
				{
					if (len > MaxBodyBytes) throw new InvalidDataException("body too large");
					r.BodyBytes = ReadExactly(s, len);
				}
			}
			ParseForm(r);
			return r;
		}

		public static void Write(Stream s, HttpReply reply)
		{
			var sb = new StringBuilder();
			sb.Append("HTTP/1.1 ").Append(reply.Status).Append(' ').Append(Reason(reply.Status)).Append("\r\n");
			sb.Append("Content-Type: ").Append(reply.ContentType).Append("\r\n");
			sb.Append("Content-Length: ").Append(reply.Body.Length).Append("\r\n");
			foreach (var h in reply.Headers) sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
			sb.Append("Connection: close\r\n\r\n");
			byte[] head = Encoding.ASCII.GetBytes(sb.ToString());
			s.Write(head, 0, head.Length);
			s.Write(reply.Body, 0, reply.Body.Length);
			s.Flush();
		}

		static string Reason(int status)
		{
			switch (status)
			{
				case 200: return "OK";
				case 201: return "Created";
				case 204: return "No Content";
				case 302: return "Found";
				case 400: return "Bad Request";
				case 401: return "Unauthorized";
				case 403: return "Forbidden";
				case 404: return "Not Found";
				case 405: return "Method Not Allowed";
				case 500: return "Internal Server Error";
				case 503: return "Service Unavailable";
				default: return "Status";
			}
		}

		static string ReadHead(Stream s)
		{
			var buf = new List<byte>(1024);
			while (true)
			{
				int b = s.ReadByte();
				if (b < 0)
				{
					if (buf.Count == 0) return null;
					throw new EndOfStreamException("connection closed inside the request head");
				}
				buf.Add((byte)b);
				int n = buf.Count;
				if (n >= 4 && buf[n - 4] == '\r' && buf[n - 3] == '\n' && buf[n - 2] == '\r' && buf[n - 1] == '\n')
				{
					return Encoding.ASCII.GetString(buf.ToArray(), 0, n - 4);
				}
				if (n > MaxHeaderBytes) throw new InvalidDataException("request head too large");
			}
		}

		static byte[] ReadExactly(Stream s, int len)
		{
			byte[] data = new byte[len];
			int off = 0;
			while (off < len)
			{
				int n = s.Read(data, off, len - off);
				if (n <= 0) throw new EndOfStreamException("connection closed inside the body");
				off += n;
			}
			return data;
		}

		static string ReadLine(Stream s)
		{
			var sb = new StringBuilder();
			while (true)
			{
				int b = s.ReadByte();
				if (b < 0) throw new EndOfStreamException();
				if (b == '\n') return sb.ToString().TrimEnd('\r');
				sb.Append((char)b);
			}
		}

		static byte[] ReadChunked(Stream s)
		{
			var ms = new MemoryStream();
			while (true)
			{
				string line = ReadLine(s);
				int semi = line.IndexOf(';');
				if (semi >= 0) line = line.Substring(0, semi);
				int size = int.Parse(line.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				if (size == 0)
				{
					while (ReadLine(s).Length > 0) { }
					return ms.ToArray();
				}
				byte[] chunk = ReadExactly(s, size);
				ms.Write(chunk, 0, chunk.Length);
				ReadLine(s);
				if (ms.Length > MaxBodyBytes) throw new InvalidDataException("body too large");
			}
		}

		static void ParseUrlEncoded(string text, Dictionary<string, string> single, Dictionary<string, List<string>> multi)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
				string v = eq < 0 ? string.Empty : Unescape(pair.Substring(eq + 1));
				if (single != null && !single.ContainsKey(k)) single[k] = v;
				if (multi != null) Add(multi, k, v);
			}
		}

		public static string Unescape(string s)
		{
			try { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
			catch (Exception) { return s; }
		}

		static void Add(Dictionary<string, List<string>> d, string k, string v)
		{
			List<string> list;
			if (!d.TryGetValue(k, out list)) d[k] = list = new List<string>();
			list.Add(v);
		}

		static void ParseForm(HttpRequest r)
		{
			if (r.BodyBytes.Length == 0) return;
			string ct = r.Header("Content-Type") ?? string.Empty;
			string boundary = null;
			int bi = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (bi >= 0)
			{
				boundary = ct.Substring(bi + 9).Trim();
				int semi = boundary.IndexOf(';');
				if (semi >= 0) boundary = boundary.Substring(0, semi);
				boundary = boundary.Trim('"');
			}
			else if (r.BodyBytes.Length > 2 && r.BodyBytes[0] == '-' && r.BodyBytes[1] == '-')
			{
				int eol = Array.IndexOf(r.BodyBytes, (byte)'\r');
				if (eol > 2) boundary = Encoding.ASCII.GetString(r.BodyBytes, 2, eol - 2);
			}
			if (boundary != null)
			{
				ParseMultipart(r, boundary);
			}
			else if (ct.IndexOf("json", StringComparison.OrdinalIgnoreCase) < 0 && ct.IndexOf("text/plain", StringComparison.OrdinalIgnoreCase) < 0)
			{
				ParseUrlEncoded(Encoding.UTF8.GetString(r.BodyBytes), null, r.Form);
			}
		}

		static void ParseMultipart(HttpRequest r, string boundary)
		{
			byte[] body = r.BodyBytes;
			byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
			int pos = IndexOf(body, delim, 0);
			while (pos >= 0)
			{
				int start = pos + delim.Length;
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
				if (start + 1 < body.Length && body[start] == '\r' && body[start + 1] == '\n') start += 2;
				int next = IndexOf(body, delim, start);
				if (next < 0) break;
				int end = next;
				if (end >= 2 && body[end - 2] == '\r' && body[end - 1] == '\n') end -= 2;
				int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (headEnd < 0 || headEnd > end) { pos = next; continue; }
				string head = Encoding.UTF8.GetString(body, start, headEnd - start);
				int dataStart = headEnd + 4;
				byte[] data = new byte[Math.Max(0, end - dataStart)];
				Array.Copy(body, dataStart, data, 0, data.Length);

				string name = null, fileName = null;
				foreach (string line in head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
					{
						name = Param(line, "name");
						fileName = Param(line, "filename");
					}
				}
				if (name != null)
				{
					if (fileName != null) r.Files[name] = new FormFile { Data = data };
					else Add(r.Form, name, Encoding.UTF8.GetString(data));
				}
				pos = next;
			}
		}

		static string Param(string line, string key)
		{
			foreach (string part in line.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
				{
					return p.Substring(key.Length + 1).Trim().Trim('"');
				}
			}
			return null;
		}

		static int IndexOf(byte[] hay, byte[] needle, int from)
		{
			for (int i = from; i <= hay.Length - needle.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && hay[i + j] == needle[j]) j++;
				if (j == needle.Length) return i;
			}
			return -1;
		}
	}
}
