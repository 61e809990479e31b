using UnityEngine;
using Zenject;

/// <summary>
/// Scene script of the "Game" scene: hands the ads manager and the emulator core to the rewind
/// button, and pauses and resumes the emulator around the rewind dialogs and the ads.
/// </summary>
public class PlayGameScene : BaseGameScene
{
	[Inject]
	protected AdsManager _adManager;

	public PhoenixManager phoenixManager;
	public DialogRewind dialogRewind;

	/// <summary>
	/// Set while a rewind offer is up: the next resume of the app shows no interstitial.
	/// </summary>
	public bool skipShowingAdOnResume = false;

	/// <summary>
	/// Set while the game is paused for an ad.
	/// </summary>
	public bool isInterruptedByRewardVideo = false;

	protected override void Awake()
	{
		base.Awake();
		if (GameManager != null)
		{
			GameManager.PlayGameScene = this;
		}
		if (_adManager == null)
		{
			_adManager = FindObjectOfType<AdsManager>();
		}
		if (GameObject.Find("GameCore(Clone)") != null)
		{
			GameSceneComponent = new GameSceneComponent(this);
		}
		// Before any Update: the rewind button reads the emulator every frame.
		if (dialogRewind != null)
		{
			dialogRewind.Setup(_adManager, phoenixManager);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (phoenixManager != null)
			{
				phoenixManager.PauseGame();
			}
			return;
		}
		bool skipAd = skipShowingAdOnResume || isInterruptedByRewardVideo;
		skipShowingAdOnResume = false;
		if (!skipAd && _adManager != null && _adManager.IsInterstitialLoaded
			&& AccountManager.Instance != null && !AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
		{
			_adManager.ShowInterstitial();
		}
		if (!isInterruptedByRewardVideo && IsForeground && phoenixManager != null)
		{
			phoenixManager.ResumeGame();
		}
	}

	/// <summary>
	/// Pauses the emulation (a rewind dialog is up).
	/// </summary>
	public void InterruptGame()
	{
		if (phoenixManager != null)
		{
			phoenixManager.PauseGame();
		}
	}

	/// <summary>
	/// Resumes without rewinding.
	/// </summary>
	public void ReturnToGame()
	{
		isInterruptedByRewardVideo = false;
		if (phoenixManager != null)
		{
			phoenixManager.ResumeGame();
		}
	}

	/// <summary>
	/// Resumes; the caller then rewinds the emulator.
	/// </summary>
	public void ReturnToGameOnRewind()
	{
		isInterruptedByRewardVideo = false;
		if (phoenixManager != null)
		{
			phoenixManager.ResumeGame();
		}
	}
}
