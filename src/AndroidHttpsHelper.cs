using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

/// <summary>
/// Adds certificates that HTTPS requests trust besides the system's: a server that shows one of
/// them is accepted; any other server must pass the default check.
/// </summary>
public static class AndroidHttpsHelper
{
	private static readonly object locker = new object();
	private static readonly System.Collections.Generic.List<byte[]> trusted = new System.Collections.Generic.List<byte[]>();

	/// <summary>
	/// Trusts the certificate given as PEM text (or base64 DER).
	/// </summary>
	public static void AddCertificate(string pem)
	{
		if (string.IsNullOrEmpty(pem))
		{
			PhoenixDebug.LogError("HTTPS", "AddCertificate() - empty certificate");
			return;
		}
		byte[] raw;
		try
		{
			// The DER bytes, which a server's certificate is compared with.
			raw = DecodePem(pem);
		}
		catch (FormatException e)
		{
			PhoenixDebug.LogError("HTTPS", "AddCertificate() - not a certificate: " + e.Message);
			return;
		}
		if (raw.Length == 0)
		{
			PhoenixDebug.LogError("HTTPS", "AddCertificate() - empty certificate");
			return;
		}
		lock (locker)
		{
			foreach (byte[] known in trusted)
			{
				if (SameBytes(known, raw))
				{
					return;
				}
			}
			trusted.Add(raw);
		}
		ServicePointManager.ServerCertificateValidationCallback = Validate;
	}

	private static bool Validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
	{
		if (errors == SslPolicyErrors.None)
		{
			return true;
		}
		if (certificate == null)
		{
			return false;
		}
		byte[] raw = certificate.GetRawCertData();
		lock (locker)
		{
			foreach (byte[] known in trusted)
			{
				if (SameBytes(known, raw))
				{
					return true;
				}
			}
		}
		return false;
	}

	private static byte[] DecodePem(string pem)
	{
		const string begin = "-----BEGIN CERTIFICATE-----";
		const string end = "-----END CERTIFICATE-----";
		string body = pem;
		int start = pem.IndexOf(begin, StringComparison.Ordinal);
		if (start >= 0)
		{
			start += begin.Length;
			int stop = pem.IndexOf(end, start, StringComparison.Ordinal);
			body = stop >= 0 ? pem.Substring(start, stop - start) : pem.Substring(start);
		}
		StringBuilder base64 = new StringBuilder();
		foreach (char c in body)
		{
			if (!char.IsWhiteSpace(c))
			{
				base64.Append(c);
			}
		}
		return Convert.FromBase64String(base64.ToString());
	}

	private static bool SameBytes(byte[] a, byte[] b)
	{
		if (a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}
}
