/*
 * Builds the MainMenu scene: a MainMenuScene on the canvas with its audio sources, SceneOpener,
 * buttons, labels, alert markers and a hidden news webview. Then it hands the canvas and scene to
 * the partial builders for media, dialogs, the age gate, controls and purchases. Some buttons get
 * a runtime listener through MakeButton. Others get a persistent listener that passes
 * string.Empty, because their handlers take a string argument.
 */
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The MainMenu scene: the canvas tagged "Canvas" with MainMenuScene and its buttons.</summary>
	static void BuildMainMenu()
	{
		GameObject canvas = SceneCanvas();
		Transform root = canvas.transform;
		MainMenuScene scene = canvas.AddComponent<MainMenuScene>();
		scene.musicSource = canvas.AddComponent<AudioSource>();
		scene.sfxSource = canvas.AddComponent<AudioSource>();
		scene.sceneOpener = Node<SceneOpener>("SceneOpener", root);

		// Only the button's RectTransform is kept in the scene field.
		scene.go_btnStart = MakeButton("Start", root, scene.OnBtnStartClicked, "START").GetComponent<RectTransform>();
		Button settings = MakeButton("Settings", root, scene.OnBtnSettingsClicked);
		// The label is made separately, rather than through MakeButton's text argument, so the
		// scene holds a reference to it.
		scene.settingsText = Label("Text", settings.transform, "SETTINGS");
		scene.go_btnA = settings.GetComponent<RectTransform>();
		Button controls = MakeButton("Controls", root);
		// The listener passes string.Empty to OnBtnSocialClicked, which takes a string and so
		// cannot be added as a plain UnityAction.
		UnityEventTools.AddStringPersistentListener(controls.onClick, scene.OnBtnSocialClicked, string.Empty);
		scene.leaderboardText = Label("Text", controls.transform);
		scene.leaderboardIcon = Node<Image>("Icon", controls.transform);
		scene.go_btnB = controls.GetComponent<RectTransform>();
		scene.go_btnC = MakeButton("Email", root, scene.OnBtnEmailClicked, "EMAIL").GetComponent<RectTransform>();
		Button news = MakeButton("News", root);
		UnityEventTools.AddStringPersistentListener(news.onClick, scene.OnBtnNewsClicked, string.Empty);
		scene.newsText = Label("Text", news.transform, "NEWS");
		scene.alertNews = Node("Alert", news.transform);
		scene.go_btnD = news.GetComponent<RectTransform>();
		scene.btnNoAds = MakeButton("NoAds", root);
		UnityEventTools.AddStringPersistentListener(scene.btnNoAds.onClick, scene.OnNoAdsButtonClicked, string.Empty);
		scene.noAdText = Label("Text", scene.btnNoAds.transform, "NO ADS");
		scene.alertNoAds = Node("Alert", scene.btnNoAds.transform);
		Image glow = Node<Image>("Glow", scene.btnNoAds.transform);
		// The glow is white and fully transparent at the start.
		glow.color = new Color(1f, 1f, 1f, 0f);
		glow.gameObject.AddComponent<CustomGlow>();
		MyImageLoader logo = Node<Image>("Logo", root).gameObject.AddComponent<MyImageLoader>();
		// IMAGE makes the loader put the loaded picture into the UI Image on the same object.
		logo.m_Type = LoaderType.IMAGE;
		logo.m_Path = "Textures/MainMenu/Logo.png";
		// No runtime handler is given here; the click goes only through the persistent listener
		// added below.
		Button signUp = MakeButton("SignUp", root, null, "SIGN UP");
		UnityEventTools.AddStringPersistentListener(signUp.onClick, scene.OnBtnSignUpPressed, string.Empty);
		scene.signUpButton = signUp.gameObject;
		scene.goBackButtonOnScene = MakeButton("Back", root, scene.OnBackButtonPressed).gameObject;

		scene.webviewNews = Node("WebviewNews", root);
		Node("NewsWebview", scene.webviewNews.transform);
		Node("IconLoading", scene.webviewNews.transform);
		// The news webview and its two children start inactive.
		scene.webviewNews.SetActive(false);

		// The remaining parts are built only after every scene field above has been set.
		BuildMainMenuMedia(scene, root);
		BuildMenuDialogPrefabs(scene);
		BuildAgeGatePrefab(scene);
		BuildControlPrefabs(scene);
		BuildPurchasePrefabs(scene);
	}
}
