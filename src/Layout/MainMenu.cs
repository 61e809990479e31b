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

		scene.go_btnStart = MakeButton("Start", root, scene.OnBtnStartClicked, "START").GetComponent<RectTransform>();
		Button settings = MakeButton("Settings", root, scene.OnBtnSettingsClicked);
		scene.settingsText = Label("Text", settings.transform, "SETTINGS");
		scene.go_btnA = settings.GetComponent<RectTransform>();
		Button controls = MakeButton("Controls", root, () => scene.OnBtnSocialClicked(null));
		scene.leaderboardText = Label("Text", controls.transform);
		scene.leaderboardIcon = Node<Image>("Icon", controls.transform);
		scene.go_btnB = controls.GetComponent<RectTransform>();
		scene.go_btnC = MakeButton("Email", root, scene.OnBtnEmailClicked, "EMAIL").GetComponent<RectTransform>();
		Button news = MakeButton("News", root, () => scene.OnBtnNewsClicked(null));
		scene.newsText = Label("Text", news.transform, "NEWS");
		scene.alertNews = Node("Alert", news.transform);
		scene.go_btnD = news.GetComponent<RectTransform>();
		scene.btnNoAds = MakeButton("NoAds", root, () => scene.OnNoAdsButtonClicked(null));
		scene.noAdText = Label("Text", scene.btnNoAds.transform, "NO ADS");
		scene.alertNoAds = Node("Alert", scene.btnNoAds.transform);
		scene.signUpButton = MakeButton("SignUp", root, () => scene.OnBtnSignUpPressed(null), "SIGN UP").gameObject;
		scene.goBackButtonOnScene = MakeButton("Back", root, scene.OnBackButtonPressed).gameObject;

		scene.webviewNews = Node("WebviewNews", root);
		Node("NewsWebview", scene.webviewNews.transform);
		Node("IconLoading", scene.webviewNews.transform);
		scene.webviewNews.SetActive(false);

		BuildMainMenuMedia(scene, root);
		BuildMenuDialogPrefabs(scene);
		BuildAgeGatePrefab(scene);
		BuildControlPrefabs(scene);
		BuildPurchasePrefabs(scene);
	}
}
