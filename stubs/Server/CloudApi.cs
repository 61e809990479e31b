// Stand-in for the maker's cloud API (the calls of CaldeZa.PhoenixSDK): sign-in, server time, payments,
// profile, newsletter, force update, invites, cloud saves (older and newer calls), controller configs and
// the lobby. Replies use the envelope {"status","code","message","data"} that PhoenixSDK parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServer
{
	public class ShopItem
	{
		public string Sku;
		public int Role;
		public string Price;
		public ShopItem(string sku, int role, string price) { Sku = sku; Role = role; Price = price; }
	}

	public static partial class Server
	{
		public static List<ShopItem> Items;
		public static int DefaultItemRole;
		public static string DefaultPremiumPrice;

		const string ExpireFormat = "dd/MM/yyyy HH:mm:ss";
		const string StorageBase = "https://cloudsave-prod.storage.example";

		static void ResetShop()
		{
			Items = new List<ShopItem> { new ShopItem("beyondoasis_removeads", 1, "$1.99") };
			DefaultItemRole = 1;
			DefaultPremiumPrice = "$4.99";
		}

		static HttpReply Ok(JsonNode data, int status = 200)
		{
			return Envelope(status, 0, "OK", "data", data);
		}

		static HttpReply Fail(int status, int code, string message)
		{
			return Envelope(status, code, message, null, null);
		}

		static HttpReply Envelope(int status, int code, string message, string dataKey, JsonNode data)
		{
			var o = new JsonObject { ["status"] = status, ["code"] = code, ["message"] = message };
			if (dataKey != null) o[dataKey] = data;
			return new HttpReply { Body = Encoding.UTF8.GetBytes(o.ToJsonString()) };
		}

		static long Ms(DateTime utc)
		{
			return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		static int Int(string s, int fallback = 0)
		{
			int v;
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
		}

		static long Long(string s)
		{
			long v;
			return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		static bool Bool(string s)
		{
			return s != null && (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1");
		}

		static HttpReply Authed(HttpRequest r, Func<Player, HttpReply> handle)
		{
			lock (sync)
			{
				HttpReply e;
				Player p = Authorize(r, out e);
				return p == null ? e : handle(p);
			}
		}

		static Player Authorize(HttpRequest r, out HttpReply error)
		{
			error = null;
			string h = (r.Header("X-Authorization") ?? string.Empty).Trim();
			string tok = h.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase) ? h.Substring(6).Trim() : h;
			if (tok.Length == 0)
			{
				error = Fail(401, 401, "Unauthorized");
				return null;
			}
			Token t = tokens.Find(x => x.AccessToken == tok);
			if (t == null)
			{
				error = Fail(401, 141, "Token invalid");
				return null;
			}
			if (Now >= t.ExpiresUtc)
			{
				error = Fail(401, 142, "Token expired");
				return null;
			}
			return players.Find(p => p.Id == t.PlayerId);
		}

		static Player OptionalPlayer(HttpRequest r)
		{
			HttpReply e;
			return Authorize(r, out e);
		}

		static HttpReply ServerTime(HttpRequest r, Match m)
		{
			return Ok(new JsonObject { ["time"] = Ms(Now).ToString(CultureInfo.InvariantCulture) });
		}

		static HttpReply SignIn(HttpRequest r, Match m)
		{
			lock (sync)
			{
				string provider = m.Groups[1].Value.ToLowerInvariant();
				string external = provider == "google" ? AccountOfAuthCode(r.F("authCode")) : provider == "facebook" ? r.F("userId") : r.F("playerID");
				bool credentialsOk = !string.IsNullOrEmpty(external)
					&& (provider != "facebook" || !string.IsNullOrEmpty(r.F("facebookToken")))
					&& (provider != "apple" || !string.IsNullOrEmpty(r.F("signature")));
				if (RejectSignIn || !credentialsOk) return Fail(401, 140, "Authentication failed");

				Player p = players.Find(x => x.Provider == provider && x.ExternalId == external);
				if (p == null)
				{
					p = new Player { Id = NewId(), Provider = provider, ExternalId = external };
					p.Name = provider == "apple" && !string.IsNullOrEmpty(r.F("playerName")) ? r.F("playerName") : "Player " + (players.Count + 1);
					players.Add(p);
				}
				var t = new Token
				{
					AccessToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"),
					RefreshToken = Guid.NewGuid().ToString("N"),
					PlayerId = p.Id,
					ExpiresUtc = Now + TokenLifetime,
				};
				tokens.Add(t);
				return Ok(new JsonObject
				{
					["accessToken"] = t.AccessToken,
					["refreshToken"] = t.RefreshToken,
					["expireDate"] = t.ExpiresUtc.ToString(ExpireFormat, CultureInfo.InvariantCulture),
					["time"] = Ms(Now).ToString(CultureInfo.InvariantCulture),
					["playerId"] = p.Id,
				});
			}
		}

		static string AccountOfAuthCode(string code)
		{
			if (string.IsNullOrEmpty(code)) return code;
			int first = code.IndexOf(':'), last = code.LastIndexOf(':');
			return first >= 0 && last > first + 1 ? code.Substring(first + 1, last - first - 1) : code;
		}

		static int RoleOf(string sku)
		{
			ShopItem item = Items.Find(i => string.Equals(i.Sku, sku, StringComparison.OrdinalIgnoreCase));
			return item != null ? item.Role : DefaultItemRole;
		}

		static HttpReply CheckPayment(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				string platform = m.Groups[1].Value.ToLowerInvariant(), type = m.Groups[2].Value.ToLowerInvariant();
				string sku = platform == "google" ? r.F("sku") : (r.F("productId") ?? r.F("receiptData"));
				string purchaseToken = platform == "google" ? r.F("purchaseToken") : r.F("receiptData");
				if (string.IsNullOrEmpty(sku) || !OnePF.OpenIAB.HostIssued(purchaseToken)) return Fail(400, 400, "Invalid purchase");

				Payment pay = payments.Find(x => x.Platform == platform && x.PurchaseToken == purchaseToken);
				if (pay != null)
				{
					if (pay.PlayerId != p.Id) return Fail(409, 120, "Payment already used");
					return Ok(JsonValue.Create(pay.Id));
				}
				pay = new Payment
				{
					Id = NewId(), PlayerId = p.Id, Platform = platform, Type = type, Sku = sku, PurchaseToken = purchaseToken, Role = RoleOf(sku),
				};
				payments.Add(pay);
				return Ok(JsonValue.Create(pay.Id));
			});
		}

		static HttpReply RestoreApple(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				var list = new JsonArray();
				foreach (Payment pay in payments.FindAll(x => x.PlayerId == p.Id && x.Platform == "apple"))
				{
					list.Add(new JsonObject { ["paymentId"] = pay.Id });
				}
				return Ok(list);
			});
		}

		static HttpReply ActivePaymentItems(HttpRequest r, Match m)
		{
			lock (sync)
			{
				Player p = OptionalPlayer(r);
				var list = new JsonArray();
				foreach (ShopItem item in Items)
				{
					Payment owned = p == null ? null : payments.Find(x => x.PlayerId == p.Id && x.Clamped && string.Equals(x.Sku, item.Sku, StringComparison.OrdinalIgnoreCase));
					list.Add(new JsonObject
					{
						["paymentId"] = owned != null ? owned.Id : string.Empty,
						["sku"] = item.Sku,
					});
				}
				return Ok(list);
			}
		}

		static HttpReply PremiumPriceOf(HttpRequest r, Match m)
		{
			lock (sync)
			{
				string sku = r.F("itemSku") ?? string.Empty;
				ShopItem item = Items.Find(i => string.Equals(i.Sku, sku, StringComparison.OrdinalIgnoreCase));
				string price = item != null && item.Price != null ? item.Price : DefaultPremiumPrice;
				if (price == null) return Fail(404, 404, "Item not found");
				return Ok(new JsonObject { ["price"] = price });
			}
		}

		static HttpReply ClampRole(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				if (ForceClampError != 0) return Fail(400, ForceClampError, "Cannot update the user's role");
				string platform = m.Groups[1].Value.ToLowerInvariant();
				string id = Http.Unescape(m.Groups[2].Value);

				Payment pay = payments.Find(x => x.Id == id) ?? payments.Find(x => x.Platform == platform && x.PurchaseToken == id);
				if (pay == null) pay = payments.Find(x => x.PlayerId == p.Id && string.Equals(x.Sku, id, StringComparison.OrdinalIgnoreCase));
				if (pay == null) return Fail(404, 404, "Payment not found");
				if (pay.PlayerId != p.Id) return Fail(409, 120, "Payment already used");
				pay.Clamped = true;
				p.Role = Math.Max(p.Role, pay.Role);
				return Ok(new JsonObject { ["playerId"] = p.Id, ["role"] = p.Role });
			});
		}

		static HttpReply Advertising(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				p.AdvertisingId = r.F("advertisingId") ?? string.Empty;
				return Ok(JsonValue.Create(p.AdvertisingId));
			});
		}

		static HttpReply Me(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				return Ok(new JsonObject { ["playerId"] = p.Id, ["role"] = p.Role, ["age"] = p.Age, ["name"] = p.Name });
			});
		}

		static HttpReply GetAge(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				return Ok(JsonValue.Create(p.Age));
			});
		}

		static HttpReply PutAge(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				int age = Int(r.F("age"), -1);
				if (age < 0 || age > 150) return Fail(400, 400, "Invalid age");
				p.Age = age;
				return Ok(JsonValue.Create(p.Age));
			});
		}

		static HttpReply Subscribe(HttpRequest r, Match m)
		{
			lock (sync)
			{
				string mail = Http.Unescape(Http.Unescape(m.Groups[1].Value)).Trim();
				JsonObject detail;
				if (!Regex.IsMatch(mail, "^[^@\\s/]+@[^@\\s/]+\\.[^@\\s/.]+$"))
				{
					detail = MailError("Invalid Resource", mail + " looks fake or invalid, please enter a real email address.");
				}
				else if (subscribers.Exists(s => string.Equals(s.Email, mail, StringComparison.OrdinalIgnoreCase)))
				{
					detail = MailError("Member Exists", mail + " is already a list member.");
				}
				else
				{
					subscribers.Add(new Subscriber { Email = mail });
					string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(mail.ToLowerInvariant()))).ToLowerInvariant();
					detail = new JsonObject
					{
						["id"] = hash, ["email_address"] = mail, ["unique_email_id"] = hash.Substring(0, 10), ["email_type"] = "html",
						["status"] = "subscribed", ["source"] = "API - Generic", ["list_id"] = "stub-list",
					};
				}
				return Ok(JsonValue.Create(detail.ToJsonString()));
			}
		}

		static JsonObject MailError(string title, string detail)
		{
			return new JsonObject
			{
				["type"] = "https://mailchimp.example/documentation/error-glossary/", ["title"] = title, ["status"] = "400",
				["detail"] = detail, ["instance"] = Guid.NewGuid().ToString(),
			};
		}

		static HttpReply ForceUpdate(HttpRequest r, Match m)
		{
			int version = Int(m.Groups[2].Value);
			bool newer = LatestVersion > version;
			return Ok(new JsonObject
			{
				["isNewVersion"] = newer,
				["forceUpdate"] = newer && ForceUpdateRequired,
			});
		}

		static HttpReply Invite(HttpRequest r, Match m)
		{
			string go = r.Q("goto") ?? string.Empty;
			string link = "dorbetor://" + AppIdentifier + "/goto=" + go + (r.Q("room") != null ? "&room=" + r.Q("room") : string.Empty);
			var reply = HttpReply.Text(200, "<html><body><a id=\"open\" href=\"" + link + "\">" + link + "</a></body></html>", "text/html; charset=utf-8");
			reply.Headers["X-Deep-Link"] = link;
			return reply;
		}

		static JsonObject GameDataJson(GameData g)
		{
			return new JsonObject { ["_id"] = g.Id };
		}

		static JsonObject CellJson(Cell c)
		{
			return new JsonObject
			{
				["_id"] = c.Id, ["hoursNumber"] = c.HoursNumber, ["platformOs"] = c.PlatformOs ?? string.Empty,
				["fileUrl"] = StorageBase + "/cells/" + c.Id,
			};
		}

		static GameData OwnGameData(Player p, string id)
		{
			return gameDatas.Find(g => g.Id == id && g.PlayerId == p.Id);
		}

		static Cell OwnCell(Player p, string id, bool newFlow)
		{
			return cells.Find(c => c.Id == id && c.PlayerId == p.Id && c.NewFlow == newFlow);
		}

		static HttpReply CreateGameData(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				string info = r.F("gameInfoId") ?? string.Empty;
				GameData g = gameDatas.Find(x => x.PlayerId == p.Id && x.GameInfoId == info);
				if (g == null)
				{
					g = new GameData { Id = NewId(), PlayerId = p.Id, GameInfoId = info };
					gameDatas.Add(g);
				}
				return Ok(GameDataJson(g));
			});
		}

		static HttpReply GameDataInfo(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				string info = r.F("gameInfoId") ?? string.Empty;
				var list = new JsonArray();
				foreach (GameData g in gameDatas.FindAll(x => x.PlayerId == p.Id && x.GameInfoId == info)) list.Add(GameDataJson(g));
				return Envelope(200, 0, "OK", "datas", list);
			});
		}

		static HttpReply CreateGameCell(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				GameData g = OwnGameData(p, r.F("gameDataId"));
				if (g == null) return Fail(404, 404, "Game data not found");
				var c = new Cell { Id = NewId(), PlayerId = p.Id, GameKey = r.Header("X-Game"), GameDataId = g.Id, Status = "CREATED" };
				cells.Add(c);
				return Ok(CellJson(c));
			});
		}

		static HttpReply SaveGameCell(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				Cell c = OwnCell(p, r.F("gameCellId"), false);
				if (c == null) return Fail(404, 404, "Game cell not found");
				FormFile f;
				if (!r.Files.TryGetValue("file", out f)) return Fail(400, 400, "No file");
				c.File = f.Data;
				c.HoursNumber = Int(r.F("hoursNumber"));
				c.PlatformOs = r.F("platformOs");
				c.Status = "UPLOADED";
				return Ok(new JsonObject { ["_id"] = c.Id });
			});
		}

		static HttpReply ListGameCells(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				GameData g = OwnGameData(p, r.Q("gameDataId"));
				if (g == null) return Fail(404, 404, "Game data not found");
				var list = new JsonArray();
				foreach (Cell c in cells.FindAll(x => x.GameDataId == g.Id && !x.NewFlow)) list.Add(CellJson(c));
				return Envelope(200, 0, "OK", "datas", list);
			});
		}

		static HttpReply GetGameCell(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				Cell c = OwnCell(p, r.Q("gameCellId"), false);
				if (c == null) return Fail(404, 404, "Game cell not found");
				return Ok(CellJson(c));
			});
		}

		static HttpReply DeleteGameCell(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				Cell c = OwnCell(p, r.F("gameCellId"), false);
				if (c == null) return Fail(404, 404, "Game cell not found");
				cells.Remove(c);
				GameData g = gameDatas.Find(x => x.Id == c.GameDataId);
				return Ok(g != null ? GameDataJson(g) : new JsonObject { ["_id"] = c.GameDataId });
			});
		}

		static JsonObject ControllerConfigJson(ControllerConfigFile c)
		{
			return new JsonObject
			{
				["_id"] = c.Id, ["gameDataId"] = c.GameDataId, ["size"] = c.File != null ? c.File.Length : 0,
			};
		}

		static HttpReply CreateControllerConfig(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				GameData g = OwnGameData(p, r.F("gameDataId"));
				if (g == null) return Fail(404, 404, "Game data not found");
				var c = new ControllerConfigFile { Id = NewId(), PlayerId = p.Id, GameDataId = g.Id };
				controllerConfigs.Add(c);
				return Ok(ControllerConfigJson(c));
			});
		}

		static HttpReply UpdateControllerConfig(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				string id = r.F("controllerConfigId");
				if (string.IsNullOrEmpty(id)) return Fail(400, 400, "No controllerConfigId");
				FormFile f;
				if (!r.Files.TryGetValue("file", out f)) return Fail(400, 400, "No file");
				ControllerConfigFile c = controllerConfigs.Find(x => x.Id == id && x.PlayerId == p.Id);
				if (c == null)
				{
					if (controllerConfigs.Exists(x => x.Id == id)) return Fail(403, 403, "Forbidden");
					GameData g = gameDatas.Find(x => x.PlayerId == p.Id);
					c = new ControllerConfigFile { Id = id, PlayerId = p.Id, GameDataId = g != null ? g.Id : null };
					controllerConfigs.Add(c);
				}
				c.File = f.Data;
				return Ok(new JsonObject { ["_id"] = c.Id });
			});
		}

		static HttpReply GetControllerConfig(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				ControllerConfigFile c = controllerConfigs.Find(x => x.Id == r.Q("controllerConfigId") && x.PlayerId == p.Id);
				if (c == null) return Fail(404, 404, "Controller config not found");
				return Ok(ControllerConfigJson(c));
			});
		}

		static JsonObject CellDto(Cell c)
		{
			return new JsonObject
			{
				["gameCellId"] = c.Id, ["status"] = c.Status, ["lang"] = c.Lang ?? string.Empty, ["cheat"] = c.Cheat,
				["checksum"] = c.Checksum ?? string.Empty, ["hoursNumber"] = c.HoursNumber, ["updateDate"] = c.UpdateDate,
			};
		}

		static void ReadCellFields(HttpRequest r, Cell c)
		{
			if (r.F("lang") != null) c.Lang = r.F("lang");
			if (r.F("cheat") != null) c.Cheat = Bool(r.F("cheat"));
		}

		static HttpReply CreateCellNew(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				var c = new Cell { Id = NewId(), PlayerId = p.Id, GameKey = r.Header("X-Game"), NewFlow = true, Status = "CREATED" };
				ReadCellFields(r, c);
				cells.Add(c);
				return Ok(CellDto(c), 201);
			});
		}

		static HttpReply UploadHeader(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				Cell c = OwnCell(p, m.Groups[1].Value, true);
				if (c == null) return Fail(404, 404, "Game cell not found");
				c.UploadPolicy = Guid.NewGuid().ToString("N");
				return Ok(new JsonObject
				{
					["actionUrl"] = StorageBase + "/upload",
					["key"] = "cells/" + c.Id,
					["policy"] = c.UploadPolicy,
					["success_action_status"] = "200",
				});
			});
		}

		static HttpReply StorageUpload(HttpRequest r, Match m)
		{
			lock (sync)
			{
				string policy = r.F("policy");
				Cell c = string.IsNullOrEmpty(policy) ? null : cells.Find(x => x.UploadPolicy == policy);
				if (c == null || r.F("key") != "cells/" + c.Id) return HttpReply.Text(403, "<Error><Code>AccessDenied</Code></Error>", "application/xml");
				FormFile f;
				if (!r.Files.TryGetValue("file", out f)) return HttpReply.Text(400, "<Error><Code>MissingFile</Code></Error>", "application/xml");
				c.File = f.Data;
				c.UploadPolicy = null;
				return HttpReply.Text(Int(r.F("success_action_status"), 204) == 200 ? 200 : 204, string.Empty);
			}
		}

		static HttpReply UpdateCellNew(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				Cell c = OwnCell(p, m.Groups[1].Value, true);
				if (c == null) return Fail(404, 404, "Game cell not found");
				ReadCellFields(r, c);
				if (r.F("checksum") != null) c.Checksum = r.F("checksum");
				if (r.F("hoursNumber") != null) c.HoursNumber = Int(r.F("hoursNumber"));
				if (r.F("updateDate") != null) c.UpdateDate = Long(r.F("updateDate"));
				c.Status = c.File != null ? "UPLOADED" : "CREATED";
				return Ok(CellDto(c));
			});
		}

		static HttpReply DeleteCellNew(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				Cell c = OwnCell(p, m.Groups[1].Value, true);
				if (c == null) return Fail(404, 404, "Game cell not found");
				cells.Remove(c);
				c.Status = "DELETED";
				return Ok(CellDto(c));
			});
		}

		static HttpReply ListCellsNew(HttpRequest r, Match m)
		{
			return Authed(r, p =>
			{
				string game = r.Header("X-Game");
				var list = new JsonArray();
				foreach (Cell c in cells.FindAll(x => x.PlayerId == p.Id && x.NewFlow && (game == null || x.GameKey == null || x.GameKey == game)))
				{
					list.Add(CellDto(c));
				}
				return Ok(list);
			});
		}

		static HttpReply DownloadCellFile(HttpRequest r, Match m)
		{
			lock (sync)
			{
				Cell c = cells.Find(x => x.Id == m.Groups[1].Value);
				if (c == null || c.File == null) return HttpReply.Text(404, "Not Found");
				return HttpReply.Bytes(c.File, "application/octet-stream");
			}
		}

		static string lastLobbyRoom;

		static JsonObject LobbyJson(Room room)
		{
			return new JsonObject
			{
				["host"] = MachineHost, ["port"] = MachinePort, ["roomId"] = room.Id,
			};
		}

		static HttpReply Lobby(HttpRequest r, Match m)
		{
			lock (sync)
			{
				if (LobbyError != null) return Fail(500, 500, LobbyError);
				string op = m.Groups[1].Value.ToLowerInvariant();
				string game = r.F("gameId"), version = r.F("gameVersion") ?? string.Empty;
				if (string.IsNullOrEmpty(game)) return Fail(400, 400, "Missing gameId");
				Room room = null;
				if (op == "find")
				{
					string id = r.F("room");
					if (string.IsNullOrEmpty(id)) return Fail(400, 400, "Missing room");
					room = rooms.Find(x => x.Id == id);
					if (room != null && !string.Equals(room.GameId, game, StringComparison.OrdinalIgnoreCase)) return Fail(409, 409, "Room belongs to another game");
					if (room == null && !LobbyFindOpensRoom) return Fail(404, 404, "Room not found");
					if (room == null) room = OpenRoom(id, game, version);
				}
				else if (op == "quick_join")
				{
					room = rooms.Find(x => string.Equals(x.GameId, game, StringComparison.OrdinalIgnoreCase) && x.GameVersion == version);
					if (room == null) room = OpenRoom(null, game, version);
				}
				else
				{
					room = OpenRoom(null, game, version);
				}
				lastLobbyRoom = room.Id;
				return Ok(LobbyJson(room));
			}
		}

		static Room OpenRoom(string id, string game, string version)
		{
			if (id == null)
			{
				int n = 1000 + rooms.Count;
				while (rooms.Exists(x => x.Id == n.ToString(CultureInfo.InvariantCulture))) n++;
				id = n.ToString(CultureInfo.InvariantCulture);
			}
			var room = new Room { Id = id, GameId = game, GameVersion = version };
			rooms.Add(room);
			return room;
		}
	}
}
