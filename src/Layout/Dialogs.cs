/*
 * Builds the dialog prefabs and stores them in GameManager's and MainMenuScene's prefab fields.
 * Each goes through DialogPrefab, which adds the dialog component, then a "Close" button unless
 * closeButton is false, and only then runs the build callback that adds the labels, inputs and
 * buttons and hooks them to the dialog's handlers. The two-button dialogs share one layout from
 * YesNoPrefab, and the settings dialog gets one entry for each SettingsType value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The dialog prefabs that GameManager opens.</summary>
	static void BuildDialogPrefabs(GameManager gameManager)
	{
		gameManager.mPrefabDialogConfirmation = DialogPrefab<DialogConfirmation>("DialogConfirmation", (d, t) =>
		{
			d.txtTitle = Label("Title", t);
			d.txtContent = Label("Content", t);
			// Found by name, which works because DialogPrefab made the Close button before this
			// callback runs; with closeButton false Find would return null and this would throw.
			d.goButtonClose = t.Find("Close").gameObject;
			MakeButton("OK", t, d.OnOkClicked, "OK");
		});
		gameManager.mPrefabDialogYesNo = YesNoPrefab("DialogYesNo");
		gameManager.mPrefabDialogNoInternet = YesNoPrefab("DialogNoInternet");
		gameManager.mPrefabDialogNoInternetSignInRequired = YesNoPrefab("DialogNoInternetSignInRequired");
		// Built without a close button.
		gameManager.mPrefabDialogLoading = DialogPrefab<DialogLoading>("DialogLoading", (d, t) =>
		{
			d.txtMessage = Label("Message", t);
		}, false);
		gameManager.mPrefabDialogSubscribe = DialogPrefab<DialogSubscribeNews>("DialogSubscribeNews", (d, t) =>
		{
			d.inputEmail = MakeInput("EmailAddress", t);
			d.goInvalidEmail = Label("InvalidEmail", t, "Please enter a valid e-mail address.").gameObject;
			MakeButton("Subscribe", t, d.OnOkClicked, "OK");
		});
		gameManager.mPrefabDialogRateUs = DialogPrefab<DialogRateUs>("DialogRateUs", (d, t) =>
		{
			MakeButton("Rate", t, d.OnRateClicked, "RATE");
			MakeButton("Feedback", t, d.OnFeedbackClicked, "FEEDBACK");
			MakeButton("Later", t, d.OnLaterClicked, "LATER");
		});
		gameManager.mPrefabDialogForceUpdate = DialogPrefab<DialogForceUpdate>("DialogForceUpdate", (d, t) =>
		{
			MakeButton("Update", t, d.OnUpdateClicked, "UPDATE");
		}, false);
		gameManager.mPrefabDialogGameVersion = DialogPrefab<DialogSelectGameVersion>("DialogSelectGameVersion", (d, t) =>
		{
			d.container = Node("Languages", t);
			// The template row sits inside the container and carries no language code.
			d.templateBtn = Node("Language", d.container.transform);
			d.templateBtn.AddComponent<Image>();
			d.templateBtn.AddComponent<LanguageButton>().tick = Node("Tick", d.templateBtn.transform);
			Label("Text", d.templateBtn.transform);
			MakeButton("Done", t, d.OnBtnDonePressed, "DONE");
		});
	}

	/// <summary>The menu's own dialog prefabs: settings, e-mail, start game and save/load.</summary>
	static void BuildMenuDialogPrefabs(MainMenuScene scene)
	{
		scene.prefabSetting = DialogPrefab<DialogSettings>("DialogSettings", (d, t) =>
		{
			d.txtTitle = Label("Title", t);
			Array types = Enum.GetValues(typeof(EnumCollection.SettingsType));
			// Entry indexes this array by the enum value cast to int, so the entries line up only
			// while the values run 0, 1, 2 and so on in that order.
			d.entries = new GameObject[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				string entry = types.GetValue(i).ToString();
				// Only the Music entry is a Toggle; every other entry is a Button, so
				// Entry<Button> on Music would return null.
				d.entries[i] = entry == "Music" ? MakeToggle(entry, t).gameObject : MakeButton(entry, t).gameObject;
			}
			d.toggleMusic = Entry<Toggle>(d, EnumCollection.SettingsType.Music);
			d.toggleMusic.onValueChanged.AddListener(d.OnMusicToggled);
			Entry<Button>(d, EnumCollection.SettingsType.Invite).onClick.AddListener(d.OnInviteClicked);
			Entry<Button>(d, EnumCollection.SettingsType.RestorePurchases).onClick.AddListener(d.OnRestorePurchasesClicked);
			Entry<Button>(d, EnumCollection.SettingsType.GameVersion).onClick.AddListener(d.OnGameVersionClicked);
		});
		scene.prefabEmail = DialogPrefab<BaseGameDialog>("DialogEmail");
		scene.prefabStartGame = DialogPrefab<BaseGameDialog>("DialogStartGame");
		scene.prefabSaveLoad = DialogPrefab<BaseGameDialog>("DialogSaveLoad");
	}

	static T Entry<T>(DialogSettings dialog, EnumCollection.SettingsType type) where T : Component
	{
		return dialog.entries[(int)type].GetComponent<T>();
	}

	/// <summary>A dialog prefab, with a close button unless told otherwise; build adds the rest.</summary>
	static T DialogPrefab<T>(string name, Action<T, Transform> build = null, bool closeButton = true) where T : BaseGameDialog
	{
		T dialog = null;
		// dialog is set inside the callback and returned afterwards, so it stays null unless
		// BuildPrefab has run the callback by then.
		EngineHost.BuildPrefab(name, go =>
		{
			dialog = go.AddComponent<T>();
			if (closeButton)
			{
				MakeButton("Close", go.transform, dialog.OnCloseButtonClicked, "X");
			}
			if (build != null)
			{
				build(dialog, go.transform);
			}
		});
		return dialog;
	}

	static Dialog2Buttons YesNoPrefab(string name)
	{
		return DialogPrefab<Dialog2Buttons>(name, (d, t) =>
		{
			d.txtTitle = Label("Title", t);
			d.txtContent = Label("Content", t);
			// The buttons start with empty labels; the Text beneath each is kept in txtYes and
			// txtNo.
			d.txtYes = MakeButton("Yes", t, d.OnYesClicked, string.Empty).GetComponentInChildren<Text>();
			d.txtNo = MakeButton("No", t, d.OnNoClicked, string.Empty).GetComponentInChildren<Text>();
			// The Close button made by DialogPrefab, which the two-button layout needs, so
			// YesNoPrefab keeps the default closeButton.
			d.goButtonClose = t.Find("Close").gameObject;
		});
	}
}
