/*
 * Builds the Loading and Game scenes and the loading-ad dialog prefab. Loading gets a
 * LoadingScene, which opens Game through its SceneOpener, and a LoadingEffect fed four blank
 * sprites. Game gets PlayGameScene, wired to a PhoenixManager and to a DialogRewind that holds its
 * button, cooldown label, cooldown circle and audio as children. BuildDialogLoadingAdPrefab
 * returns the dialog set inside the BuildPrefab callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>Loading: the loading animation while the emulator starts, then the Game scene.</summary>
	static void BuildLoading()
	{
		GameObject canvas = SceneCanvas();
		LoadingScene loading = canvas.AddComponent<LoadingScene>();
		loading.sceneOpener = Node<SceneOpener>("SceneOpener", canvas.transform);

		LoadingEffect effect = Node<LoadingEffect>("LoadingEffect", canvas.transform);
		effect.image = effect.gameObject.AddComponent<Image>();
		effect.sprite = new List<Sprite>();
		// Makes four frames named Loading0 to Loading3, each an 8x8 texture with a sprite that
		// covers all of it and pivots at its centre.
		for (int i = 0; i < 4; i++)
		{
			Texture2D blank = new Texture2D(8, 8);
			blank.name = "Loading" + i;
			effect.sprite.Add(Sprite.Create(blank, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f)));
		}
	}

	/// <summary>Game: the scene script, the emulator side and the rewind button with its cooldown.</summary>
	static void BuildGame()
	{
		GameObject canvas = SceneCanvas();
		PlayGameScene scene = canvas.AddComponent<PlayGameScene>();
		scene.phoenixManager = Node<PhoenixManager>("PhoenixManager", canvas.transform);

		DialogRewind rewind = Node<DialogRewind>("DialogRewind", canvas.transform);
		rewind.m_TextCooldown = Label("TextCooldown", rewind.transform);
		// The lambda captures rewind, so a click goes to this DialogRewind instance.
		rewind.rewindButton = MakeButton("BtnRewind", rewind.transform, () => rewind.OnRewindButtonClicked());
		rewind.m_CooldownObject = Node("CooldownCircle", rewind.transform);
		// The cooldown circle gets a mesh filter and renderer rather than an Image.
		rewind.m_CooldownObject.AddComponent<MeshFilter>();
		rewind.m_CooldownObject.AddComponent<MeshRenderer>();
		rewind.rewindAudio = rewind.gameObject.AddComponent<AudioSource>();
		rewind.rewindAudio.clip = BlankClip("Rewind");
		scene.dialogRewind = rewind;
	}

	/// <summary>The DialogLoadingAd prefab that AdsManager opens for a foreground load.</summary>
	static BaseGameDialog BuildDialogLoadingAdPrefab()
	{
		// The dialog stays null unless BuildPrefab runs the callback before it returns.
		DialogLoadingAd dialog = null;
		EngineHost.BuildPrefab("DialogLoadingAd", go =>
		{
			dialog = go.AddComponent<DialogLoadingAd>();
			dialog.txtTitle = Label("Title", go.transform, "Loading...");
			Button done = MakeButton("BtnDone", go.transform, dialog.OnButtonClicked, "OK");
			dialog.goButtonDone = done.gameObject;
			// This finds the "Text" child that MakeButton made because the label "OK" was passed.
			dialog.txtButtonDone = done.GetComponentInChildren<Text>();
			// The done button starts hidden.
			done.gameObject.SetActive(false);
		});
		return dialog;
	}
}
