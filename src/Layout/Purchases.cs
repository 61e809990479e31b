/*
 * Builds the purchase dialog prefabs through DialogPrefab, whose callback receives the dialog and
 * the transform its children go under. DialogRemoveDescAds is built first so that
 * DialogDorbetorForever can keep it. The premium dialog's buy and restore buttons use persistent
 * listeners that pass true; its other buttons use runtime listeners.
 */
using UnityEditor.Events;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The menu's purchase dialog prefabs (remove ads, the premium offer).</summary>
	static void BuildPurchasePrefabs(MainMenuScene scene)
	{
		scene.prefabRemoveAds = DialogPrefab<DialogRemoveAds>("DialogRemoveAds", (d, t) =>
		{
			d.goButtonThisGame = MakeButton("ThisGame", t, d.OnRemoveAdsThisGameClicked, "THIS GAME").gameObject;
			MakeButton("AllGames", t, d.OnRemoveAdsAllGamesClicked, "ALL GAMES");
		});
		// This prefab is built before the premium dialog that keeps a reference to it.
		DialogRemoveDescAds desc = DialogPrefab<DialogRemoveDescAds>("DialogRemoveDescAds");
		scene.prefabDorbetorForever = DialogPrefab<DialogDorbetorForever>("DialogDorbetorForever", (d, t) =>
		{
			d.mPrefabRemoveAdsDescDialog = desc;
			d.title = Label("Title", t);
			d.txtMessage = Label("Message", t);

			Button buy = MakeButton("Buy", t, null, "BUY");
			// The MyUGUIButton is wired to the button, the button's Image and the "Text" label
			// that MakeButton made for "BUY".
			d.mBuyFor = buy.gameObject.AddComponent<MyClasses.MyUGUIButton>();
			d.mBuyFor.button = buy;
			d.mBuyFor.image = buy.GetComponent<Image>();
			d.mBuyFor.text = buy.GetComponentInChildren<Text>();
			// Each click calls the handler with true.
			UnityEventTools.AddBoolPersistentListener(buy.onClick, d.OnButtonBuyPremiumClicked, true);

			Button restore = MakeButton("Restore", t);
			d.goRestorePurchase = restore.gameObject;
			d.txtRestorePurchase = Label("Text", restore.transform, "RESTORE");
			UnityEventTools.AddBoolPersistentListener(restore.onClick, d.OnButtonRestorePurchaseClicked, true);

			MakeButton("FreePlay", t, d.OnButtonFreePlayClicked, "FREE PLAY");
			MakeButton("Hint", t, d.OnButtonHintClicked, "?");
		});
	}
}

