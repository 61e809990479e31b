/*
 * Runs each PhoenixSDK call against an in-process stub server, then checks both the callback
 * values and what the server recorded (Players, Payments, Cells, GameDatas, Subscribers,
 * Requests). The constructor builds a fresh GameCore for every test. Call turns the SDK's pair of
 * success and failure callbacks into a blocking return and asserts the error code. That code is 0
 * on success, otherwise an SDK constant or an HTTP-style status such as 400, 404, 120 or 500.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CaldeZa;
using OnePF;
using StubServer;
using UnityEngine;
using Xunit;

/// <summary>Each purpose of PhoenixSDK (on GameCore) against the stub server.</summary>
public class CloudTests : GameTest
{
	/// <summary>
	/// The GameCore's SDK instance, used by every call in a test; the upload test adds a second
	/// instance to stand for a later launch.
	/// </summary>
	readonly PhoenixSDK sdk;

	public CloudTests()
	{
		Zenject.StubContainer.Clear();
		sdk = GameLayout.CreateGameCore().GetComponent<PhoenixSDK>();
		// One short frame lets the new GameCore run before the first call is made.
		EngineHost.Frame(0.01f);
	}

	/// <summary>Runs a call until it answers; returns its value and checks the error code (0: success).</summary>
	T Call<T>(Action<PhoenixSDK.OnSucceed<T>, PhoenixSDK.OnFailed> call, int expectedCode = 0)
	{
		bool done = false;
		T value = default(T);
		int code = 0;
		// Both callbacks set done. A failure leaves value at default(T), and code stays 0 on
		// success, so the default expectedCode checks for success.
		call(v => { value = v; done = true; }, (c, m) => { code = c; done = true; });
		Assert.True(RunUntil(() => done, 10));
		Assert.Equal(expectedCode, code);
		return value;
	}

	TokenResult SignIn(string player = "p1")
	{
		// The credential is local:<player>:1; the server stores the player part as ExternalId, as
		// the sign-in test checks for p1.
		return Call<TokenResult>((ok, no) => sdk.AuthenticateGG("local:" + player + ":1", ok, no));
	}

	string SaveFile(string text)
	{
		// Every call overwrites the same slot.sav, so each upload sends the text just written.
		string path = Path.Combine(Application.persistentDataPath, "slot.sav");
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(path, text);
		return path;
	}

	[Fact]
	public void SignInStoresTheTokenAndSendsTheAdvertisingId()
	{
		Assert.False(sdk.isAccessTokenValid());
		TokenResult token = SignIn();
		Assert.True(sdk.IsAuthenticated);
		// The access token, refresh token and expiry are stored under three separate PlayerPrefs
		// keys.
		Assert.Equal(token.accessToken, PlayerPrefs.GetString("phoenix_access_token"));
		Assert.Equal(token.refreshToken, PlayerPrefs.GetString("phoenix_refresh_token"));
		Assert.Equal(token.expireDate, PlayerPrefs.GetString("phoenix_token_expire"));
		Assert.True(sdk.isAccessTokenValid());
		Assert.True(Call<bool>((ok, no) => sdk.isAccessTokenValid(ok)));
		// Neither token may appear anywhere in the engine log.
		Assert.DoesNotContain(EngineHost.Log, l => l.Contains(token.accessToken) || l.Contains(token.refreshToken));
		EngineHost.Offline = true;
		// Offline, the async check still answers true for the stored token.
		Assert.True(Call<bool>((ok, no) => sdk.isAccessTokenValid(ok)));
		EngineHost.Offline = false;
		// The advertising id reaches the server only after sign-in has answered, so this waits for
		// it.
		Assert.True(RunUntil(() => Server.Players[0].AdvertisingId != null, 10));
		Assert.Equal("p1", Server.Players[0].ExternalId);

		Call<TokenResult>((ok, no) => sdk.AuthenticateFB("fb-token", "fb-user", ok, no));
		Call<TokenResult>((ok, no) => sdk.AuthenticateGameCenter("https://key", "gc-player", "id", "1", "salt", "sig", "Ann", ok, no));
		Assert.Equal(new[] { "google", "facebook", "apple" }, Server.Players.ConvertAll(p => p.Provider));

		Server.RejectSignIn = true;
		// A rejected sign-in reports ERR_AUTH_FAILED rather than an HTTP status.
		Call<TokenResult>((ok, no) => sdk.AuthenticateGG("local:p2:1", ok, no), PhoenixSDK.ERR_AUTH_FAILED);

		sdk.ClearToken();
		Assert.False(sdk.isAccessTokenValid());
		// After ClearToken both the direct and the callback checks report no valid token.
		Assert.False(Call<bool>((ok, no) => sdk.isAccessTokenValid(ok)));
	}

	[Fact]
	public void ATokenPastItsExpiryOnTheServerClockIsInvalid()
	{
		SignIn();
		// Moving the server clock two hours ahead makes the token expire by server time, even
		// though the device clock has not moved.
		Server.ClockOffset = TimeSpan.FromHours(2);
		Assert.False(Call<bool>((ok, no) => sdk.GetServerTime(ok)));
		Assert.False(sdk.isAccessTokenValid());
		// Calls that need the token then fail with ERR_TOKEN_EXPIRED.
		Call<string>((ok, no) => sdk.GetUserID_New(ok, no), PhoenixSDK.ERR_TOKEN_EXPIRED);
	}

	[Fact]
	public void PaymentsAreCheckedRestoredListedAndRaiseTheRole()
	{
		SignIn();
		Server.Items.Add(new ShopItem("beyondoasis_vip", 2, "$9.99"));
		// A purchase token the stub store never issued is refused with 400.
		Call<string>((ok, no) => sdk.CheckPaymentGG(false, Application.identifier, "beyondoasis_removeads", "tok-1", "order-1", "USD", ok, no), 400);
		// A bare sku is not a payment id, so the role check gets 404 and the role stays 0.
		Call<string>((ok, no) => sdk.ClampUserRole("beyondoasis_removeads", ok, no), 404);
		Assert.Equal(0, Server.Players[0].Role);
		// HostOwn records ownership in the stub store and supplies a real token; the returned
		// string is the payment id used further down.
		string product = Call<string>((ok, no) => sdk.CheckPaymentGG(false, Application.identifier, "beyondoasis_removeads", OpenIAB.HostOwn("beyondoasis_removeads").Token, "order-1", "USD", ok, no));
		string sub = Call<string>((ok, no) => sdk.CheckPaymentGG(true, Application.identifier, "beyondoasis_vip", OpenIAB.HostOwn("beyondoasis_vip").Token, "order-2", "USD", ok, no));
		string apple = Call<string>((ok, no) => sdk.CheckPaymentApple(false, OpenIAB.HostOwn("receipt-1").Token, "USD", ok, no));
		Call<string>((ok, no) => sdk.CheckPaymentApple(true, OpenIAB.HostOwn("receipt-2").Token, "USD", ok, no));
		// The first argument of each check chooses between a product and a subscription.
		Assert.Equal(new[] { "product", "subscription", "product", "subscription" }, Server.Payments.ConvertAll(p => p.Type));
		List<IOSRestorePurchaseItemData> restored = Call<List<IOSRestorePurchaseItemData>>((ok, no) => sdk.RestorePurchaseApple("receipt-1", "USD", ok, no));
		// Restoring from receipt-1 lists both Apple payments, the product first.
		Assert.Equal(2, restored.Count);
		Assert.Equal(apple, restored[0].paymentId);

		Call<string>((ok, no) => sdk.ClampUserRole(sub, ok, no));
		Assert.Equal(2, sdk.UserRole);
		Call<string>((ok, no) => sdk.ClampUserRole(product, ok, no));
		// Checking the product after the subscription leaves the role at 2, so a later, lower
		// purchase does not lower it.
		Assert.Equal(2, sdk.UserRole);
		Assert.Equal(2, Server.Players[0].Role);

		List<PaymentItemDTO> items = Call<List<PaymentItemDTO>>((ok, no) => sdk.GetActivePaymentItems(ok, no));
		Assert.Equal(new[] { "beyondoasis_removeads", "beyondoasis_vip" }, items.ConvertAll(i => i.sku));
		Assert.Equal(product, items[0].paymentId);
		Assert.Equal("$9.99", Call<PremiumPrice>((ok, no) => sdk.GetPremiumPrice("beyondoasis_vip", PhoenixSDK.PlatformOS.Android, ok, no)).price);
		// An unknown sku falls back to the $4.99 price.
		Assert.Equal("$4.99", Call<PremiumPrice>((ok, no) => sdk.GetPremiumPrice("unknown", PhoenixSDK.PlatformOS.Android, ok, no)).price);

		SignIn("p2");
		// A second player cannot use the first player's payment and gets 120.
		Call<string>((ok, no) => sdk.ClampUserRole(product, ok, no), 120);
	}

	[Fact]
	public void AnUploadedSaveIsListedReadBackAndDeleted()
	{
		Call<CloudCellUploadResult>((ok, no) => sdk.UploadSave(SaveFile("x"), null, 1, PhoenixSDK.PlatformOS.Android, ok, no), PhoenixSDK.ERR_UNAUTHORIZE);
		// The unauthenticated upload fails before any request reaches the Game endpoint.
		Assert.Empty(Server.RequestsTo("Game"));

		SignIn();
		// Setup with the game key comes before uploading; the upload records the server's game
		// data id in GameDataID.
		sdk.Setup(GameConfigs.gameKey);
		CloudCellUploadResult up = Call<CloudCellUploadResult>((ok, no) => sdk.UploadSave(SaveFile("slot one"), null, 3, PhoenixSDK.PlatformOS.Android, ok, no));
		Assert.Equal("slot one", System.Text.Encoding.UTF8.GetString(Server.Cells[0].File));
		Assert.Equal(sdk.GameDataID, Server.GameDatas[0].Id);

		PhoenixSDK nextLaunch = new GameObject("NextLaunch").AddComponent<PhoenixSDK>();
		nextLaunch.Setup(GameConfigs.gameKey);
		// The fresh instance has only run Setup, and its listing still succeeds without its own
		// sign-in.
		IList<CloudCellDataResult> list = Call<IList<CloudCellDataResult>>((ok, no) => nextLaunch.GetGameCellList(ok, no));
		Assert.Equal(up._id, Assert.Single(list)._id);
		CloudCellDataResult info = Call<CloudCellDataResult>((ok, no) => sdk.GetGameCellInfo(up._id, ok, no));
		Assert.Equal(3, info.hoursNumber);
		Assert.Equal("Android", info.platformOs);
		// The returned fileUrl is downloaded to check that the stored bytes come back.
		WWW file = new WWW(info.fileUrl);
		Assert.True(RunUntil(() => file.isDone, 10));
		Assert.Equal("slot one", file.text);

		Call<CloudGameDataResult>((ok, no) => sdk.DeleteSave(up._id, ok, no));
		Assert.Empty(Call<IList<CloudCellDataResult>>((ok, no) => sdk.GetGameCellList(ok, no)));

		// another player cannot make a cell in this game data: the upload reports it
		SignIn("p2");
		// Another player uploading into this game data gets 404.
		Call<CloudCellUploadResult>((ok, no) => sdk.UploadSave(SaveFile("y"), null, 1, PhoenixSDK.PlatformOS.Android, ok, no), 404);
	}

	[Fact]
	public void TheNewerSaveCallsUploadThroughTheStorageForm()
	{
		SignIn();
		// The checksum, hours, update date and language passed here come back unchanged in the
		// listing below.
		GameCellDTO cell = Call<GameCellDTO>((ok, no) => sdk.UploadSave_New(SaveFile("new save"), null, "abc", 5, 1234, "EN", false, PhoenixSDK.PlatformOS.Android, ok, no));
		Assert.Equal("UPLOADED", cell.status);
		Assert.Equal("new save", System.Text.Encoding.UTF8.GetString(Server.Cells[0].File));
		// The file goes in a single request to /upload.
		Assert.Single(Server.Requests.FindAll(r => r.Path == "/upload"));

		GameCellDownloadDTO listed = Assert.Single(Call<IList<GameCellDownloadDTO>>((ok, no) => sdk.GetGameCellList_New(ok, no)));
		Assert.Equal(cell.gameCellId, listed.gameCellId);
		Assert.Equal("abc", listed.checksum);
		Assert.Equal(5, listed.hoursNumber);
		Assert.Equal(1234, listed.updateDate);

		// Delete answers with status DELETED, and the server keeps no cell afterwards.
		Assert.Equal("DELETED", Call<GameCellDTO>((ok, no) => sdk.DeleteSave_New(cell.gameCellId, ok, no)).status);
		Assert.Empty(Server.Cells);
	}

	[Fact]
	public void AControllerConfigIsUploadedAndReadBack()
	{
		SignIn();
		sdk.Setup(GameConfigs.gameKey);
		// The config is uploaded under the SDK's current ControllerConfigID, and the result keeps
		// that id.
		CloudControllerConfigUploadResult up = Call<CloudControllerConfigUploadResult>((ok, no) => sdk.UploadControllerConfig(SaveFile("A=Action1"), sdk.ControllerConfigID, ok, no));
		Assert.Equal(sdk.ControllerConfigID, up._id);
		CloudControllerConfigResult info = Call<CloudControllerConfigResult>((ok, no) => sdk.GetControllerCongifInfo(up._id, ok, no));
		// The size counts bytes: "A=Action1" is 9 bytes long.
		Assert.Equal(9, info.size);
		Assert.Equal(Server.GameDatas[0].Id, info.gameDataId);
	}

	[Fact]
	public void TheProfileGivesThePlayerKeepsTheAgeAndSubscribesOnce()
	{
		string player = SignIn().playerId;
		Assert.Equal(player, Call<string>((ok, no) => sdk.GetUserID_New(ok, no)));
		Assert.Equal(0, Call<int>((ok, no) => sdk.GetUserAge(ok, no)));
		Assert.Equal(15, Call<int>((ok, no) => sdk.UpdateUserAge(15, ok, no)));
		Assert.Equal(15, Call<int>((ok, no) => sdk.GetUserAge(ok, no)));
		// A negative age is refused with 400, and the stored age stays at 15.
		Call<int>((ok, no) => sdk.UpdateUserAge(-3, ok, no), 400);
		Assert.Equal(15, Server.Players[0].Age);

		List<string> mail = new List<string>();
		for (int i = 1; i <= 2; i++)
		{
			// Each loop waits for its answer before sending again. The first call succeeds, and
			// the repeat fails with the title Member Exists.
			sdk.sendSubcriberMail("ann@example.com", mail.Add, (title, detail) => mail.Add(title));
			Assert.True(RunUntil(() => mail.Count == i, 10));
		}
		Assert.Equal(new[] { "subscribed", "Member Exists" }, mail);
		Assert.Equal("ann@example.com", Assert.Single(Server.Subscribers).Email);
	}

	[Fact]
	public void ConfigsAndTheForceUpdateCheckComeFromTheServer()
	{
		// Before the config arrives the region list is empty rather than null.
		Assert.Empty(sdk.GetUnderAgeAdBlockedRegions());
		Assert.True(RunUntil(() => sdk.GetGameTitle() != string.Empty, 10));
		Assert.Equal("Beyond Oasis", sdk.GetGameTitle());
		Assert.Equal(new[] { "US", "KR" }, sdk.GetUnderAgeAdBlockedRegions().ToArray());

		string mapping = Path.Combine(GameConfigs.SETTING_PATH, "updated_controller_mapping.txt");
		sdk.DownloadControllerMappingFromServer();
		// The mapping is written to a file under SETTING_PATH once the download finishes.
		Assert.True(RunUntil(() => File.Exists(mapping), 10));
		Assert.Equal(Server.ControllerMapping, File.ReadAllText(mapping));

		Server.LatestVersion = 7;
		ForceUpdateResponse update = Call<ForceUpdateResponse>((ok, no) => sdk.onCheckNewVersionAvaiable(GameConfigs.gameKey, 6, PhoenixSDK.PlatformOS.Android, ok, no));
		// With latest version 7, build 6 is told to update, while build 7 is not.
		Assert.True(update.isNewVersion);
		Assert.False(Call<ForceUpdateResponse>((ok, no) => sdk.onCheckNewVersionAvaiable(GameConfigs.gameKey, 7, PhoenixSDK.PlatformOS.Android, ok, no)).isNewVersion);
	}

	[Fact]
	public void TheLobbyOpensFindsAndJoinsRoomsAndInvitesLinkToThem()
	{
		// The lobby calls need no sign-in.
		LoobyDataResult created = Call<LoobyDataResult>((ok, no) => sdk.CreateMachineRequest(GameConfigs.GameCode, "1", ok, no));
		Assert.Equal(Server.MachinePort, created.port);
		// Quick join lands in the room just created.
		Assert.Equal(created.roomId, Call<LoobyDataResult>((ok, no) => sdk.QuickJoinMachineRequest(GameConfigs.GameCode, "1", ok, no)).roomId);
		Assert.Equal("42", Call<LoobyDataResult>((ok, no) => sdk.FindMachineRequest(GameConfigs.GameCode, "1", "42", ok, no)).roomId);
		Server.LobbyError = "lobby down";
		// A lobby failure is reported as 500.
		Call<LoobyDataResult>((ok, no) => sdk.FindMachineRequest(GameConfigs.GameCode, "1", "42", ok, no), 500);

		string invite = sdk.GenerateLinkInviteToJoinRoom("42");
		WWW page = new WWW(invite.Substring(invite.IndexOf("https://")));
		Assert.True(RunUntil(() => page.isDone, 10));
		Assert.Contains("/goto=multiplayer&room=42", page.text);
		Assert.Contains("?goto=invite", sdk.GenerateLinkInviteFriend());
	}
}
