/*
 * Builds the game's scenes and its persistent core object in code. RegisterScenes hands EngineHost
 * one builder per scene name. Each builder makes a camera and a tagged canvas through SceneCanvas,
 * adds the scene script, and fills its serialized fields with children made by Node, Label,
 * MakeButton and the other helpers. CreateGameCore runs inside EngineHost.Build: it adds the
 * manager components to one object, builds the prefabs the managers open, and binds the object's
 * MonoBehaviours into Zenject.StubContainer last, so every component added before the binding is
 * bound. The object names given here are the names other scripts look up, so renaming one can
 * break a lookup.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The views that the jobs need, in their plainest working form: builds GameCore, each scene and each
/// dialog prefab with the objects, names and components that the code looks up, and wires the
/// serialized fields and button handlers as the Unity scenes and prefabs do. No art.
/// </summary>
public static partial class GameLayout
{
	/// <summary>
	/// The string keys must match the names callers open; for example, LoadingScene opens "Game",
	/// which must be registered here.
	/// </summary>
	public static void RegisterScenes()
	{
		EngineHost.RegisterScene("Splash", BuildSplash);
		EngineHost.RegisterScene("AgeGate", BuildAgeGate);
		EngineHost.RegisterScene("MainMenu", BuildMainMenu);
		EngineHost.RegisterScene("Loading", BuildLoading);
		EngineHost.RegisterScene("Game", BuildGame);
	}

	// ---------------- helpers ----------------

	public static GameObject Node(string name, Transform parent = null)
	{
		// The RectTransform is added right after creation, so every node made through the helpers
		// takes part in UI layout.
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
		{
			// Passing false keeps the node's local position, rotation and scale instead of
			// preserving its world placement under the new parent.
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	/// <summary>
	/// Returns the added component rather than the object; callers reach the object through its
	/// gameObject.
	/// </summary>
	public static T Node<T>(string name, Transform parent = null) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	public static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Node<Text>(name, parent);
		label.text = text;
		return label;
	}

	public static Button MakeButton(string name, Transform parent, UnityAction onClick = null, string text = null)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Image>();
		Button button = go.AddComponent<Button>();
		// A null handler adds no listener, which lets callers attach persistent listeners
		// themselves instead.
		if (onClick != null)
		{
			button.onClick.AddListener(onClick);
		}
		// The child label, always named "Text", exists only when text is given; code that calls
		// GetComponentInChildren<Text> on the button relies on it.
		if (text != null)
		{
			Label("Text", go.transform, text);
		}
		return button;
	}

	public static Toggle MakeToggle(string name, Transform parent)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Image>();
		return go.AddComponent<Toggle>();
	}

	public static InputField MakeInput(string name, Transform parent)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Image>();
		InputField field = go.AddComponent<InputField>();
		// The field draws its value through a child label named "Text", made here with empty text.
		field.textComponent = Label("Text", go.transform);
		return field;
	}

	/// <summary>The scene's root canvas, tagged "Canvas", with the main camera beside it.</summary>
	public static GameObject SceneCanvas()
	{
		// The camera is a separate root object, not a child of the canvas; the "MainCamera" tag is
		// what Camera.main looks for.
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject canvas = Node("Canvas");
		canvas.tag = "Canvas";
		canvas.AddComponent<Canvas>();
		return canvas;
	}

	public static AudioClip BlankClip(string name)
	{
		// Creates 4410 mono samples at 44100 Hz, a silent clip 0.1 s long, not streamed.
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}

	// ---------------- GameCore ----------------

	/// <summary>GameCore(Clone): the managers, kept across scenes and bound into the container.</summary>
	public static GameObject CreateGameCore()
	{
		// The object is assigned inside the callback, so this method returns null unless
		// EngineHost.Build runs the callback before it returns.
		GameObject core = null;
		EngineHost.Build(() =>
		{
			core = new GameObject("GameCore(Clone)");
			core.AddComponent<RectTransform>();
			core.AddComponent<Canvas>();
			GameManager gameManager = core.AddComponent<GameManager>();
			core.AddComponent<AnalyticsManager>();
			core.AddComponent<NetworkManager>();
			core.AddComponent<CaldeZa.PhoenixSDK>();
			core.AddComponent<AccountManager>();
			core.AddComponent<ServicesManager>();
			AdsManager adsManager = core.AddComponent<AdsManager>();
			core.AddComponent<IAPManager>();
			core.AddComponent<FirebaseManager>();
			core.AddComponent<PushNotificationManager>();
			core.AddComponent<WebviewManager>();
			core.AddComponent<FacebookManager>();
			core.AddComponent<SceneController>();
			core.AddComponent<GameInputController>();
			AudioController audio = core.AddComponent<AudioController>();
			// The effects source is an AudioSource on the core object itself.
			audio.sfxSource = core.AddComponent<AudioSource>();
			core.AddComponent<EventSystemV2>();
			core.AddComponent<CountryDetectorAndroid>();
			core.AddComponent<AndroidPermissionGranter>();
			core.AddComponent<DeeplinkingManager>();
			core.AddComponent<DownloadPromoManager>();
			core.AddComponent<MyImageController>();
			MyImageLoader splashImages = core.AddComponent<MyImageLoader>();
			splashImages.m_IsSplash = true;
			GameObject navigation = Node("ControlNavigation", core.transform);
			navigation.AddComponent<Canvas>();
			navigation.AddComponent<ControlNavigationHandler>();

			// The prefabs are built only after every manager exists, so they can be handed the
			// managers they need.
			adsManager.prefabDialogLoadingAd = BuildDialogLoadingAdPrefab();
			BuildDialogPrefabs(gameManager);
			BuildNavigation(navigation.GetComponent<ControlNavigationHandler>());

			// GetComponents looks only at the core object, so the ControlNavigationHandler on the
			// child "ControlNavigation" is not bound by this loop.
			foreach (MonoBehaviour behaviour in core.GetComponents<MonoBehaviour>())
			{
				Zenject.StubContainer.Bind(behaviour);
			}
		});
		return core;
	}

	// ---------------- Splash ----------------

	static void BuildSplash()
	{
		GameObject canvas = SceneCanvas();
		SplashScene splash = canvas.AddComponent<SplashScene>();
		splash.showLog = Node("ShowLog", canvas.transform);
		Node<SceneOpener>("SceneOpener", canvas.transform);

		EnableDebugLog debugLog = Node<EnableDebugLog>("EnableDebugLog", canvas.transform);
		// The debug switch is a Button without an Image; clicking it calls EnableDebugLog.OnClick.
		Button debugButton = debugLog.gameObject.AddComponent<Button>();
		debugButton.onClick.AddListener(debugLog.OnClick);

		LogoDorbetor logo = Node<LogoDorbetor>("LogoDorbetor", canvas.transform);
		VideoPlayerHandler video = Node<VideoPlayerHandler>("VideoPlayer", logo.transform);
		video.mediaPlayer = video.gameObject.AddComponent<MediaPlayerCtrl>();
		// Autoplay is off, so the logo video starts only when the splash code plays it.
		video.mediaPlayer.m_bAutoPlay = false;
		video.videoName = "Video/Logo.mp4";
		logo.videoPlayerHandler = video;
		logo.go_LogoDorbetor = Node("Logo", logo.transform);
		logo.go_BG = Node("BG", logo.transform);
		// The background and the loading bar start inactive; the slider sits on the bar object.
		logo.go_BG.SetActive(false);
		logo.go_Slider = Node("LoadingBar", logo.transform);
		logo.go_Slider.SetActive(false);
		logo.slider = logo.go_Slider.AddComponent<Slider>();
		logo.audioSource = logo.gameObject.AddComponent<AudioSource>();
		AudioMixer mixer = new AudioMixer("SplashMixer");
		// Both snapshots belong to the same mixer; LogoDorbetor switches between them.
		logo.volumeDown = new AudioMixerSnapshot(mixer, "VolumeDown");
		logo.volumeUp = new AudioMixerSnapshot(mixer, "VolumeUp");

		Logo intro = Node<Logo>("Intro", canvas.transform);
		// The intro script keeps a reference back to the splash scene script.
		intro.SplashScene = splash;
	}
}
