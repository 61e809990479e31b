// Stand-in for the maker's file storage: the game config, controller mapping, legal index, country
// regulation and news files, the news and contact pages, and the cross-promotion storage (RouterMeta.json
// and each ad's animated GIF, made by GifEncoder) with settable failures.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServer
{
	public class PromoAd
	{
		public string Key;
		public bool Enabled = true;
		public string Name;
		public string StoreLink;
		public int Width = 8;
		public int Height = 8;
		public byte R, G, B;
		public int[] DelaysCs;
		public bool BadGif;

		public int FrameCount { get { return DelaysCs.Length; } }
	}

	public static partial class Server
	{
		public static string PromoRouter;
		public static string PromoVersion;
		public static List<PromoAd> PromoAds;
		public static int FailRouter;
		public static bool BadRouterJson;

		static void ResetPromoSettings()
		{
			PromoRouter = "beyond_router";
			PromoVersion = "1";
			FailRouter = 0;
			BadRouterJson = false;
			PromoAds = new List<PromoAd>
			{
				new PromoAd { Key = "promo_red", Name = "Red Quest", R = 220, G = 40, B = 40, DelaysCs = new[] { 10, 20, 30 },
					StoreLink = "https://play.google.com/store/apps/details?id=com.dorbetor.redquest" },
				new PromoAd { Key = "promo_green", Name = "Green Run", R = 40, G = 200, B = 60, DelaysCs = new[] { 50, 25 },
					StoreLink = "https://play.google.com/store/apps/details?id=com.dorbetor.greenrun" },
				new PromoAd { Key = "promo_blue", Name = "Blue Drift", R = 40, G = 80, B = 220, DelaysCs = new[] { 5, 10, 15, 20 },
					StoreLink = "https://play.google.com/store/apps/details?id=com.dorbetor.bluedrift" },
			};
		}

		public static PromoAd FindPromoAd(string key)
		{
			return PromoAds.Find(a => a.Key == key);
		}

		public static byte[] PromoGifBytes(PromoAd ad)
		{
			byte[] palette = { 0, 0, 0, ad.R, ad.G, ad.B, 255, 255, 255, 128, 128, 128 };
			var frames = new List<byte[]>();
			for (int f = 0; f < ad.FrameCount; f++)
			{
				var px = new byte[ad.Width * ad.Height];
				for (int y = 0; y < ad.Height; y++)
				{
					for (int x = 0; x < ad.Width; x++)
					{
						px[y * ad.Width + x] = (byte)((x + y + f) % 3 == 0 ? 1 : (x == f % ad.Width ? 2 : (y == f % ad.Height ? 3 : 0)));
					}
				}
				frames.Add(px);
			}
			return GifEncoder.Encode(ad.Width, ad.Height, palette, frames, ad.DelaysCs);
		}

		static string GifBase(HttpRequest r)
		{
			return r.Scheme + "://" + r.Host + (r.Host == PromoStorageHost ? "/Standalone/Image/cpp/" : "/crosspromo/gif/");
		}

		static HttpReply RouterMeta(HttpRequest r, Match m)
		{
			if (FailRouter != 0) return HttpReply.Text(FailRouter, FailRouter == 404 ? "Not Found" : "Internal Server Error");
			if (BadRouterJson) return HttpReply.Text(200, "{\"" + PromoRouter + "\": {\"version\": \"" + PromoVersion + "\", \"ads\": [<html>", "application/json");
			var ads = new JsonArray();
			var root = new JsonObject();
			root[PromoRouter] = new JsonObject { ["version"] = PromoVersion, ["ads"] = ads };
			foreach (PromoAd ad in PromoAds)
			{
				ads.Add(ad.Key);
				root[ad.Key] = new JsonObject
				{
					["url"] = GifBase(r) + ad.Key + ".gif",
					["storelink"] = ad.StoreLink,
					["enabled"] = ad.Enabled,
					["width"] = ad.Width,
					["height"] = ad.Height,
					["name"] = ad.Name,
				};
			}
			return HttpReply.Text(200, root.ToJsonString(), "application/json");
		}

		static HttpReply PromoGif(HttpRequest r, Match m)
		{
			PromoAd ad = FindPromoAd(m.Groups[1].Value);
			if (ad == null) return HttpReply.Text(404, "Not Found");
			if (ad.BadGif) return HttpReply.Bytes(System.Text.Encoding.ASCII.GetBytes("<html><body>not a gif</body></html>"), "image/gif");
			return HttpReply.Bytes(PromoGifBytes(ad), "image/gif");
		}

		const string ConfigBase = "https://prd.cloud-service.example/PhoenixStandalone/";

		static HttpReply GameConfigFile(HttpRequest r, Match m)
		{
			var regions = new JsonArray();
			foreach (AdRegion a in AdBlockedRegions)
			{
				regions.Add(new JsonObject { ["country"] = a.Country, ["age"] = a.Age.ToString(), ["upper"] = a.Age.ToString(), ["lower"] = "0" });
			}
			var o = new JsonObject
			{
				["RESPONSE"] = regions,
				["configuration"] = new JsonObject { ["uselocalname"] = UseLocalName ? "1" : "0", ["name"] = GameTitle, ["enableadvancedcontrolsetting"] = "1" },
			};
			return HttpReply.Text(200, o.ToJsonString());
		}

		static HttpReply ControllerMappingFile(HttpRequest r, Match m)
		{
			return HttpReply.Text(200, ControllerMapping);
		}

		static HttpReply LegalIndexFile(HttpRequest r, Match m)
		{
			if (EmptyLegalIndex) return HttpReply.Text(200, "");
			return HttpReply.Text(200, new JsonObject { ["L"] = LegalVersion, ["C"] = CountryVersion }.ToJsonString());
		}

		static HttpReply CountryRegulationFile(HttpRequest r, Match m)
		{
			var list = new JsonArray();
			foreach (string c in GdprCountries) list.Add(c);
			return HttpReply.Text(200, new JsonObject { ["C"] = CountryVersion, ["GDPR"] = list }.ToJsonString());
		}

		static HttpReply NewsFile(HttpRequest r, Match m)
		{
			return HttpReply.Text(200, new JsonObject { ["version"] = NewsUpdate, ["link"] = ConfigBase + "news.html" }.ToJsonString());
		}

		static HttpReply Page(HttpRequest r, Match m)
		{
			string title = m.Groups[1].Value == "news" ? "News (" + NewsUpdate + ")" : "Contact us";
			return HttpReply.Text(200, "<html><head><title>" + title + "</title></head><body><h1>" + title + "</h1></body></html>", "text/html; charset=utf-8");
		}
	}
}
