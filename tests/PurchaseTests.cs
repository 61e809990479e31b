/*
 * Drives the main menu's purchase flows with clicks and engine frames, then checks the result in
 * several places: the billing host's request log, PlayerPrefs, the requests StubServer recorded,
 * the banner and the no-ads button. Most tests begin with OpenMenu, which starts MainMenu as a
 * first launch so the premium offer sits on top of the dialog stack, then keeps it or declines it.
 * Billing answers are arranged before the click that uses them: HostSetProduct for a price,
 * HostGrantNextPurchase for a paid purchase and HostOwn for an item already owned. Dialogs are
 * reached through Top, the last entry of the menu's dialog stack.
 */
using OnePF;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Remove ads, the premium offer and restore, over the billing stand-in that answers unpaid.</summary>
public class PurchaseTests : GameTest
{
	/// <summary>
	/// Product id used in every billing call and server path checked below.
	/// </summary>
	const string Sku = "beyondoasis_removeads";
	MainMenuScene menu;

	BaseGameDialog Top
	{
		// The last entry is the topmost dialog; an empty stack gives null, which lets RunUntil(()
		// => Top == null) wait for every dialog to close.
		get { return menu.dStack.Count > 0 ? menu.dStack[menu.dStack.Count - 1] : null; }
	}

	string TopTitle
	{
		// Null unless the top dialog is a DialogConfirmation, so a title comparison stays false
		// until that dialog is on top.
		get { DialogConfirmation d = Top as DialogConfirmation; return d != null ? d.txtTitle.text : null; }
	}

	void ClickOnTop(string button)
	{
		// Transform.Find returns null when no child has that name, and reading gameObject then
		// throws, which fails the test at the click.
		Click(Top.transform.Find(button).gameObject);
	}

	static string Key(string key)
	{
		// Expected texts are taken through the localization manager, so the assertions do not
		// depend on the current language.
		return MyClasses.MyLocalizationManager.LoadKey(key);
	}

	static bool BannerVisible
	{
		get { return MoPubAndroid.HostBannerVisible(GameConfigs.Android_Banner[0]); }
	}

	/// <summary>The menu of a first launch: the premium offer opens; free play declines it.</summary>
	void OpenMenu(bool declineOffer = true)
	{
		// Both flags are set before Start so the scene reads them as it loads.
		GameConfigs.isNotCompletedCrossPromo = true;
		AgeGateGG.FirstTimeLauchGame = false;
		Start("MainMenu");
		menu = Object.FindObjectOfType<MainMenuScene>();
		Assert.True(RunUntil(() => Top is DialogDorbetorForever, 5));
		if (declineOffer)
		{
			// After the 0.2 s that let the banner show.
			RunUntil(() => false, 0.5f);
			ClickOnTop("FreePlay");
			Assert.True(RunUntil(() => Top == null, 1));
		}
	}

	/// <summary>No-ads button, sign-in, then "this game" in the remove-ads dialog.</summary>
	void BuyThisGame(bool paid)
	{
		// The remove-ads dialog may take up to 30 s to open.
		Click(menu.btnNoAds.gameObject);
		Assert.True(RunUntil(() => Top is DialogRemoveAds, 30));
		// The grant must be queued before the ThisGame click that starts the purchase; with paid
		// false nothing is queued and the purchase goes through unpaid.
		if (paid)
		{
			OpenIAB.HostGrantNextPurchase();
		}
		ClickOnTop("ThisGame");
	}

	void BuyAndConfirm()
	{
		// The price is set before the menu opens.
		OpenIAB.HostSetProduct(Sku, "$1.99", "USD");
		OpenMenu();
		BuyThisGame(true);
		Assert.True(RunUntil(() => TopTitle == Key("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS"), 5));
		ClickOnTop("OK");
	}

	[Fact]
	public void PaidPurchaseRemovesTheAdsEverywhere()
	{
		BuyAndConfirm();
		// Consumption is the last step, so the test waits for it before checking the local flag,
		// the single payment request to the server and the "Payers" topic.
		Assert.True(RunUntil(() => OpenIAB.HostRequests.Contains("consume " + Sku), 30));
		Assert.Equal(1, PlayerPrefs.GetInt("key_local_iap_0"));
		Assert.Single(StubServer.Server.RequestsTo("/players/me/payment/google/" + Sku));
		Assert.Contains("Payers", AndroidDevice.Topics);

		// BuyAndConfirm has already clicked OK once, so this second OK requires another dialog
		// with an OK button on top; one frame at 30 fps then leaves the stack empty.
		ClickOnTop("OK");
		EngineHost.Frame(1f / 30f);
		Assert.Empty(menu.dStack);
		Assert.False(BannerVisible);
		Assert.False(menu.btnNoAds.interactable);
	}

	[Fact]
	public void UnpaidPurchaseShowsTheStoreErrorAndChangesNothing()
	{
		OpenMenu();
		Assert.True(RunUntil(() => BannerVisible, 10));
		BuyThisGame(false);
		Assert.True(RunUntil(() => TopTitle == Key("_IAP_ERROR_TITLE"), 5));
		// The error must also close the loading dialog.
		Assert.Null(GameManager.mLoadingDialog);
		Assert.Equal(0, PlayerPrefs.GetInt("key_local_iap_0"));
		Assert.Empty(StubServer.Server.RequestsTo("/players/me/payment/"));
		Assert.True(menu.btnNoAds.interactable);
	}

	[Fact]
	public void ItemOwnedElsewhereGetsTheAlreadyOwnedDialog()
	{
		OpenMenu();
		Click(menu.btnNoAds.gameObject);
		Assert.True(RunUntil(() => Top is DialogRemoveAds, 30));
		// Ownership is set after the dialog opens but before the click, so the purchase attempt
		// finds the item already owned.
		OpenIAB.HostOwn(Sku);
		ClickOnTop("ThisGame");
		Assert.True(RunUntil(() => Top is DialogConfirmation, 5));
		Assert.Equal(Key("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED"), ((DialogConfirmation)Top).txtContent.text);
	}

	/// <summary>A payment used by another account (120) says so; any other refusal shows the restore error.</summary>
	[Theory]
	[InlineData(120, "_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE")]
	[InlineData(400, "_DIALOG_TITLE_RESTORE_PURCHASE_ERROR")]
	public void AServerRefusalOfTheRoleShowsItsErrorAndConsumesNothing(int error, string title)
	{
		// The server refuses with this code after the purchase: 120 leads to the "already used"
		// title, 400 to the restore error.
		StubServer.Server.ForceClampError = error;
		BuyAndConfirm();
		Assert.True(RunUntil(() => TopTitle == Key(title), 30));
		Assert.DoesNotContain("consume " + Sku, OpenIAB.HostRequests);
	}

	[Fact]
	public void NoAdsOfflineAsksForTheConnection()
	{
		OpenMenu();
		EngineHost.Offline = true;
		Click(menu.btnNoAds.gameObject);
		// No wait here: the offline dialog opens within the click, before any billing request.
		Assert.Equal("DialogNoInternetSignInRequired", Top.name);
		Assert.Empty(OpenIAB.HostRequests);
	}

	[Fact]
	public void NoProductOnSaleShowsTheStoreError()
	{
		string[] items = GameConfigs.Android_NoAdsItem;
		// A single empty product id; the old array is put back in finally because GameConfigs is
		// static and shared by later tests.
		GameConfigs.Android_NoAdsItem = new string[] { string.Empty };
		try
		{
			OpenMenu();
			Click(menu.btnNoAds.gameObject);
			Assert.True(RunUntil(() => TopTitle == Key("_IAP_ERROR_TITLE"), 30));
		}
		finally
		{
			GameConfigs.Android_NoAdsItem = items;
		}
	}

	[Fact]
	public void RestoreWithNothingOwnedShowsTheError()
	{
		OpenMenu();
		menu.GameSceneComponent.RestorePurchase();
		// Checked right after the call, so a restore with nothing owned answers within the call.
		Assert.Equal(Key("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR"), TopTitle);
		Assert.Equal(0, PlayerPrefs.GetInt("key_local_iap_0"));
	}

	[Fact]
	public void RestoreOfAnOwnedItemIsCheckedWithTheServer()
	{
		// The item is owned before the menu opens, and its token picks this purchase's server
		// check out of the requests.
		string token = OpenIAB.HostOwn(Sku).Token;
		OpenMenu();
		// Restore is called only after sign-in has authenticated.
		ServicesManager.Instance.SignIn(null, true);
		Assert.True(RunUntil(() => AccountManager.Instance.IsAuthenticated, 30));
		menu.GameSceneComponent.RestorePurchase();
		Assert.True(RunUntil(() => TopTitle == Key("_DIALOG_TITLE_RESTORE_PURCHASE_SUCCESS"), 30));
		// only this purchase: a check of the test before may still reach the server after its reset
		Assert.Single(StubServer.Server.RequestsTo("/gosso/api/payments/google/product"), r => r.Form["purchaseToken"] == token);
		Assert.Equal(1, PlayerPrefs.GetInt("key_local_iap_0"));
		Assert.False(menu.btnNoAds.interactable);
	}

	[Fact]
	public void GrantingAnItemTheStoreDoesNotOwnFails()
	{
		OpenMenu();
		string answer = null;
		AccountManager.Instance.setKeyIsEnableLocalIAP(Sku, msg => answer = msg);
		// The callback runs within the call and reports 404 when the store does not own the item.
		Assert.Equal("ERROR:404", answer);
		Assert.False(AccountManager.Instance.IsNoAdsVersion(0));
		Assert.Empty(StubServer.Server.RequestsTo("/players/me/payment/"));
	}

	[Fact]
	public void PremiumOfferShowsTheStorePrice()
	{
		OpenIAB.HostSetProduct(Sku, "$0.99", "USD");
		OpenMenu(false);
		// The Text is captured once and polled until the store price shows.
		Text buy = ((DialogDorbetorForever)Top).mBuyFor.text;
		Assert.True(RunUntil(() => buy.text == "Buy for $0.99", 2));
	}

	[Fact]
	public void PremiumOfferWithoutAStorePriceAsksTheServer()
	{
		OpenMenu(false);
		Text buy = ((DialogDorbetorForever)Top).mBuyFor.text;
		// With no store price set, the button reads "BUY" and the price comes from the server's
		// price request.
		Assert.True(RunUntil(() => buy.text == "BUY" && AccountManager.Instance.PremiumPrice == "$1.99", 30));
		Assert.NotEmpty(StubServer.Server.RequestsTo("/gosso/payment/price"));
	}

	[Fact]
	public void PremiumOfferIsGreyedOncePaid()
	{
		OpenIAB.HostOwn(Sku);
		OpenMenu(false);
		Button buy = ((DialogDorbetorForever)Top).mBuyFor.button;
		// Owning the item leaves the button active until sign-in completes.
		Assert.True(buy.interactable);
		ServicesManager.Instance.SignIn(null, true);
		Assert.True(RunUntil(() => !buy.interactable, 30));
	}

	[Fact]
	public void PaidPremiumOfferClosesItself()
	{
		OpenIAB.HostSetProduct(Sku, "$1.99", "USD");
		OpenMenu(false);
		OpenIAB.HostGrantNextPurchase();
		// The offer's own Buy button; after OK the offer has left the stack and the local flag is
		// set.
		ClickOnTop("Buy");
		Assert.True(RunUntil(() => TopTitle == Key("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS"), 30));
		ClickOnTop("OK");
		Assert.DoesNotContain(menu.dStack, d => d is DialogDorbetorForever);
		Assert.Equal(1, PlayerPrefs.GetInt("key_local_iap_0"));
	}
}
